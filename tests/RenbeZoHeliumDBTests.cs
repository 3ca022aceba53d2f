/*
 * Tests the database library against a MariaDB server set by Db, and the importer framework it
 * loads from build/importers. Each test instance gets a database name with a random suffix, and
 * Dispose drops that database, so tests don't see each other's tables. Sql talks to the server
 * directly, to set up or inspect state without going through the library. Notifications collects
 * the library's NotifyClient calls as "code: text" strings, so tests can assert the order of its
 * messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MySqlConnector;
using RenbeZo.Helium.DB.COM;
using RenbeZo.Helium.DB.Import;
using RenbeZo.Helium.DB.ManagerLibrary;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Keeps every notification it receives as "CODE: TEXT".
    /// </summary>
    class Notifications : IBradevexDBNotificationObject
    {
        /// <summary>
        /// The list is public so tests can read, clear and compare it directly, and entries keep
        /// their arrival order.
        /// </summary>
        public List<string> Received = new List<string>();

        public void NotifyClient(int NotifyCode, string StringValue)
        {
            Received.Add(NotifyCode + ": " + StringValue);
        }
    }

    static class Importers
    {
        /// <summary>
        /// A library that reports to the notifications, with the importers of build/importers
        /// read, and the index of the named one.
        /// </summary>
        public static BradevexDBLibrary Read(Notifications notifications, string name, out int index)
        {
            BradevexDBLibrary library = new BradevexDBLibrary();
            library.SetNotificationObject(notifications);
            library.ReadImporters(Paths.Importers);
            // The index stays -1 if no importer has that name, and with duplicate names the last
            // one wins.
            index = -1;
            for (int i = 0; i < library.ImportersCount(); i++)
                if (library.GetImporter(i).ImporterName == name)
                    index = i;
            return library;
        }
    }

    /// <summary>
    /// The database library (010) on MariaDB, and its importer framework, as the client calls them.
    /// </summary>
    public class RenbeZoHeliumDBTests : IDisposable
    {
        /// <summary>
        /// A fresh name for each test instance, "backend_test_" plus eight hex digits of a new
        /// GUID, so tests don't reuse each other's database.
        /// </summary>
        readonly string database = "backend_test_" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public void Dispose()
        {
            // IF EXISTS lets Dispose run after tests that deleted the database themselves or never
            // created it.
            Sql("DROP DATABASE IF EXISTS `" + database + "`");
        }

        /// <summary>
        /// Opens a new connection for each statement and returns the first column of the first row,
        /// or null when there is none. The connection names no database, so statements qualify
        /// tables with the backquoted database name.
        /// </summary>
        static object Sql(string sql)
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
            builder.Server = Db.Server;
            builder.Port = (uint)Db.Port;
            builder.UserID = Db.User;
            builder.Password = Db.Password;
            using (MySqlConnection connection = new MySqlConnection(builder.ConnectionString))
            {
                connection.Open();
                return new MySqlCommand(sql, connection).ExecuteScalar();
            }
        }

        BradevexDBLibrary Connected(Notifications notifications)
        {
            BradevexDBLibrary library = new BradevexDBLibrary();
            library.SetNotificationObject(notifications);
            // An empty string from ConnectDatabase means success, and anything else is the error
            // text, as the wrong-password case below shows.
            Assert.Equal("", library.ConnectDatabase(DatabaseType.MySQL, null, database, Db.Server, Db.User, Db.Password, Db.Port));
            return library;
        }

        [Fact]
        public void CreateNewDatabase_MakesTheDatabaseThatConnectDatabaseThenReaches()
        {
            BradevexDBLibrary library = new BradevexDBLibrary();
            // ErrorMessage is passed as the assertion message, so a failure shows the server's
            // error.
            Assert.True(library.CreateNewDatabase(DatabaseType.MySQL, "", database, Db.Server, Db.User, Db.Password, Db.Port), library.ErrorMessage);
            Assert.Equal("", library.ErrorMessage);
            // The new database records its schema version in schema_version, which is read here
            // directly.
            Assert.Equal("3.03", Sql("SELECT version FROM `" + database + "`.schema_version"));

            library = Connected(new Notifications());
            Assert.True(library.TestConnect());
            Assert.True(library.VerifyDatabase());
            Assert.True(library.TestConnectMYSQL());
            Assert.False(library.NeedsUpgrade());
            // ServerDatabaseList separates names with Environment.NewLine.
            Assert.Contains(database, library.ServerDatabaseList().Split(new string[] { Environment.NewLine }, StringSplitOptions.None));

            BradevexDBLibrary wrong = new BradevexDBLibrary();
            Assert.False(wrong.CreateNewDatabase(DatabaseType.MySQL, "", database, Db.Server, Db.User, "wrong", Db.Port));
            Assert.Contains("Access denied", wrong.ErrorMessage);
            // ConnectDatabase returns the error text itself, whereas CreateNewDatabase returns
            // false and leaves the text in ErrorMessage.
            Assert.Contains("Access denied", wrong.ConnectDatabase(DatabaseType.MySQL, "", database, Db.Server, Db.User, "wrong", Db.Port));
            Assert.False(wrong.TestConnect());
            Assert.False(wrong.TestConnectMYSQL());
        }

        [Fact]
        public void UpgradeDatabase_BringsAnOlderDatabaseToTheCurrentVersionAndDeleteDatabaseDropsIt()
        {
            Assert.True(new BradevexDBLibrary().CreateNewDatabase(DatabaseType.MySQL, "", database, Db.Server, Db.User, Db.Password, Db.Port));
            // Marking the version one step older and dropping a table gives the upgrade something
            // to repair.
            Sql("UPDATE `" + database + "`.schema_version SET version = '3.02'");
            Sql("DROP TABLE `" + database + "`.tracks");

            Notifications notifications = new Notifications();
            BradevexDBLibrary library = Connected(notifications);
            Assert.True(library.NeedsUpgrade());
            // The outcome is read afterwards from ErrorMessage and from the version the library
            // now reports.
            library.UpgradeDatabase();
            Assert.Equal("", library.ErrorMessage);
            Assert.False(library.NeedsUpgrade());
            Assert.Equal("3.03", library.CurrentDBVersion());
            Assert.Equal("3.03", Sql("SELECT version FROM `" + database + "`.schema_version"));
            // The tracks table is back, with a column for each field of the importers' record.
            Assert.Equal((long)typeof(HMMDatabaseTrack).GetProperties().Length + 1,
                Sql("SELECT COUNT(*) FROM information_schema.columns WHERE table_schema = '" + database + "' AND table_name = 'tracks'"));
            // The upgrade sends exactly these two notifications, in this order.
            Assert.Equal(new string[] { "1025: Upgrading database " + database, "1025: Storing version 3.03" }, notifications.Received);

            library.DeleteDatabase();
            // The dropped database can no longer be connected to or listed.
            Assert.False(library.TestConnect());
            Assert.DoesNotContain(database, library.ServerDatabaseList());
            Assert.Equal("1025: Deleting database " + database, notifications.Received.Last());
        }

        [Fact]
        public void WithoutAVersionStoredOrAConnection()
        {
            Assert.True(new BradevexDBLibrary().CreateNewDatabase(DatabaseType.MySQL, "", database, Db.Server, Db.User, Db.Password, Db.Port));
            // An empty version table counts as needing an upgrade, not as an error.
            Sql("DELETE FROM `" + database + "`.schema_version");
            Assert.True(Connected(new Notifications()).NeedsUpgrade());

            BradevexDBLibrary unconnected = new BradevexDBLibrary();
            Assert.False(unconnected.TestConnect());
            // A library that never connected reports this fixed text in ErrorMessage.
            Assert.Equal("_sqlManager not assigned", unconnected.ErrorMessage);
            Assert.False(unconnected.VerifyDatabase());
            // It also lists no databases rather than throwing.
            Assert.Equal("", unconnected.ServerDatabaseList());
        }

        [Fact]
        public void Importers_AreFoundByTheirFilesAndSendEachRecordToTheClient()
        {
            string music = Path.Combine(Path.GetTempPath(), "low-tide.mp3");
            // Made-up content is enough for the record to be imported with the tags given below.
            File.WriteAllText(music, "not really audio");
            WinampLibrary winamp = new WinampLibrary("filename", WinampLibrary.Filename, "title", WinampLibrary.String, "artist", WinampLibrary.String);
            winamp.Add("filename", music, "title", "Low Tide", "artist", "Mara Velde");
            winamp.Write();

            Notifications notifications = new Notifications();
            int winampIndex;
            BradevexDBLibrary library = Importers.Read(notifications, "Winamp", out winampIndex);
            Assert.Equal(new string[] { "Windows Media Player", "Winamp" },
                Enumerable.Range(0, library.ImportersCount()).Select(i => library.GetImporter(i).ImporterName).OrderByDescending(n => n.Length).ToArray());
            IBradevexDBImporter importer = library.GetImporter(winampIndex);
            // An importer keeps the path of the DLL it was loaded from, and that path is what
            // ImportUsingImporterByFilename takes below.
            Assert.Equal(Path.Combine(Paths.Importers, "imp_Winamp.dll"), importer.Filename);

            Assert.True(library.ImportUsingImporter(winampIndex));
            // The first three notifications come in this order, and the fourth carries the
            // record's XML after its code and ": ".
            Assert.Equal(new string[] { "991: 1", "992: 1", "990: " }, notifications.Received.Take(3).ToArray());
            XElement record = XElement.Parse(notifications.Received[3].Substring("993: ".Length));
            Assert.Equal("Low Tide", (string)record.Element("Title"));
            Assert.Equal("Mara Velde", (string)record.Element("Artist"));

            notifications.Received.Clear();
            // Importing by file name sends the same four notifications.
            Assert.True(library.ImportUsingImporterByFilename(importer.Filename));
            Assert.Equal(4, notifications.Received.Count);
            // A file that holds no importer imports nothing.
            Assert.False(library.ImportUsingImporterByFilename(Path.Combine(Paths.Importers, "RenbeZoHeliumDB.dll")));
            Assert.False(library.ImportUsingImporterByFilename(Path.Combine(Paths.Importers, "imp_missing.dll")));
            Assert.Equal(4, notifications.Received.Count);
        }
    }
}

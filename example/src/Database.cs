/*
 * Drives the database library from the command line through two entry points that share one
 * notification sink. Run picks the database type from the first argument, then either creates the
 * database and exits, or connects first and runs one of connect, list, upgrade or delete on that
 * connection. Import either reads importer DLLs from a folder, lists them with their indexes and
 * runs the one chosen by index, or runs a single importer file directly. Both register a Printer
 * straight after creating the library, so notifications raised during the work are echoed.
 */
using System;
using System.IO;
using RenbeZo.Helium.DB.COM;
using RenbeZo.Helium.DB.ManagerLibrary;

namespace Example
{
    /// <summary>
    /// db mysql|mssql SERVER PORT USER PASSWORD DATABASE create|connect|list|upgrade|delete (J20, J21)
    /// import IMPORTERS-FOLDER INDEX | import file IMPORTER-DLL: an importer's records (J22-J24)
    /// Every notification the library sends is printed as "notify CODE: TEXT".
    /// </summary>
    static class Database
    {
        /// <summary>
        /// Receives the library's notifications, writes each one to the console and keeps no state.
        /// </summary>
        class Printer : IBradevexDBNotificationObject
        {
            public void NotifyClient(int NotifyCode, string StringValue)
            {
                Console.WriteLine("notify {0}: {1}", NotifyCode, StringValue);
            }
        }

        public static int Run(string[] args)
        {
            BradevexDBLibrary library = new BradevexDBLibrary();
            library.SetNotificationObject(new Printer());
            // Any value other than exactly "mssql", including "MSSQL", selects MySQL.
            DatabaseType type = args[0] == "mssql" ? DatabaseType.MSSQL : DatabaseType.MySQL;
            string server = args[1], user = args[3], password = args[4], database = args[5];
            // A non-numeric port makes int.Parse throw here, before any create or connect call is
            // made.
            int port = int.Parse(args[2]);
            // create returns straight after CreateNewDatabase, so no connection is made for it;
            // the exit code is 1 when creation reports false, and ErrorMessage is printed
            // alongside.
            if (args[6] == "create")
            {
                bool created = library.CreateNewDatabase(type, "", database, server, user, password, port);
                Console.WriteLine("CreateNewDatabase: {0} {1}", created, library.ErrorMessage);
                return created ? 0 : 1;
            }
            // Every other action needs this connection; the string result is quoted so that an
            // empty result is still visible.
            Console.WriteLine("ConnectDatabase: \"{0}\"", library.ConnectDatabase(type, "", database, server, user, password, port));
            // An action not listed here does nothing beyond the connection attempt and still exits
            // with 0.
            switch (args[6])
            {
                case "connect":
                    Console.WriteLine("TestConnect: {0} {1}", library.TestConnect(), library.ErrorMessage);
                    // Besides the generic TestConnect, the type-specific test that matches the
                    // chosen type is also run.
                    Console.WriteLine("TestConnect{0}: {1}", type, type == DatabaseType.MySQL ? library.TestConnectMYSQL() : library.TestConnectMSSQL());
                    Console.WriteLine("VerifyDatabase: {0}", library.VerifyDatabase());
                    Console.WriteLine("NeedsUpgrade: {0}, CurrentDBVersion: {1}", library.NeedsUpgrade(), library.CurrentDBVersion());
                    break;
                case "list":
                    Console.WriteLine(library.ServerDatabaseList());
                    break;
                case "upgrade":
                    Console.WriteLine("NeedsUpgrade: {0}", library.NeedsUpgrade());
                    // NeedsUpgrade is printed before and after, so the two lines show whether
                    // UpgradeDatabase changed it; the upgrade's own outcome is read from
                    // ErrorMessage.
                    library.UpgradeDatabase();
                    Console.WriteLine("UpgradeDatabase: \"{0}\"; NeedsUpgrade: {1}", library.ErrorMessage, library.NeedsUpgrade());
                    break;
                case "delete":
                    library.DeleteDatabase();
                    Console.WriteLine("TestConnect after DeleteDatabase: {0}", library.TestConnect());
                    break;
            }
            return 0;
        }

        public static int Import(string[] args)
        {
            BradevexDBLibrary library = new BradevexDBLibrary();
            library.SetNotificationObject(new Printer());
            // file mode runs one importer DLL by its path without reading any folder, so no index
            // is needed.
            if (args[0] == "file")
            {
                Console.WriteLine("ImportUsingImporterByFilename: {0}", library.ImportUsingImporterByFilename(Path.GetFullPath(args[1])));
                return 0;
            }
            library.ReadImporters(Path.GetFullPath(args[0]));
            // Importer indexes run from 0 to ImportersCount-1, and these printed indexes are the
            // values args[1] selects from.
            for (int i = 0; i < library.ImportersCount(); i++)
                Console.WriteLine("{0}\t{1}\t{2}", i, library.GetImporter(i).ImporterName, library.GetImporter(i).Filename);
            // args[1] is parsed only after the listing, so a bad index still shows the list before
            // int.Parse throws.
            Console.WriteLine("ImportUsingImporter: {0}", library.ImportUsingImporter(int.Parse(args[1])));
            return 0;
        }
    }
}

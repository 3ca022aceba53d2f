using System;
using System.Runtime;
using System.Runtime.InteropServices;

using RenbeZo.Helium.DB.ManagerLibrary;

namespace RenbeZo.Helium.DB.COM
{
    /// <summary>
    /// The client implements this; codes arriving here include HMMImportModel's 990 to 993 sent by
    /// importers.
    /// </summary>
    [ComVisible(true)]
    [Guid("FEAFACD1-DF99-43f4-ACD1-2F626F628D5D")]
    public interface IBradevexDBNotificationObject
    {
        /// <summary>
        /// <para>Allows developers to support notification to a callback object.</para>
        /// </summary>
        [DispId(1)]
        void NotifyClient(int NotifyCode, string StringValue);
    }

    /// <summary>
    /// No InterfaceType is given, so it is dual; the DispIds and member order are both part of the
    /// COM contract.
    /// </summary>
    [Guid("9A4AC26B-8AF6-49cc-9EC1-AC57F9142ECF")]
    [ComVisible(true)]
    public interface IBradevexDBLibrary
    {
        /// <summary>
        /// Creates if missing, upgrades if needed, then tests the connection; it does not keep the
        /// connection.
        /// </summary>
        [DispId(1)]
        bool CreateNewDatabase(DatabaseType databaseType, string filename,
                                string databaseName, string serverName,
                                string userName, string password, int port);
        
        [DispId(2)]
        string ErrorMessage { get; }

        /// <summary>
        /// Must be called before the calls that need a connection, or they fail with the not
        /// assigned message.
        /// </summary>
        [DispId(3)]
        string ConnectDatabase(DatabaseType databaseType, string filename,
                                string databaseName, string serverName,
                                string userName, string password, int port);

        [DispId(4)]
        string ServerDatabaseList();

        [DispId(5)]
        void UpgradeDatabase();

        [DispId(6)]
        void DeleteDatabase();

        [DispId(7)]
        bool TestConnect();

        [DispId(8)]
        bool VerifyDatabase();

        [DispId(9)]
        bool NeedsUpgrade();

        [DispId(10)]
        string CurrentDBVersion();


        [DispId(11)]
        void SetNotificationObject(IBradevexDBNotificationObject notificationObject);


        // the number of importer dlls available
        [DispId(12)]
        int ImportersCount();

        // get data for a given importer
        [DispId(13)]
        IBradevexDBImporter GetImporter(int index);

        // loads up the importer dlls
        [DispId(14)]
        void ReadImporters(string importerPath);

        // based on the index chosen, have the importer do it's import
        [DispId(15)]
        bool ImportUsingImporter(int index);

        // import using an importer by custom filename given
        [DispId(16)]
        bool ImportUsingImporterByFilename(string filename);



        // test functions
        [DispId(17)]
        bool TestConnectMSSQL();

        [DispId(18)]
        bool TestConnectMYSQL();


        // test notify
        [DispId(19)]
        void TestNotify();
    }
}

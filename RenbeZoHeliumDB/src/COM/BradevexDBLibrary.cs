/*
 * Exposes database setup and plugin-driven import to COM clients by wrapping a Manager and an
 * HMMImporterFramework. ConnectDatabase must run first, since it stores the Manager that the other
 * database calls use, while CreateNewDatabase works on a separate local Manager. Failures are kept
 * in one shared last-error string that ErrorMessage reads back. The constructor registers this
 * object as the framework's listener, so codes sent by importer dlls arrive in ImportNotification
 * and are passed on to the callback stored by SetNotificationObject.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;

using RenbeZo.Helium.DB.COM;
using RenbeZo.Helium.DB.ManagerLibrary;

using RenbeZo.Helium.Results.Com;
using IMDBComLibrary;
using RenbeZo.Helium.DB.Import;

namespace RenbeZo.Helium.DB.COM
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("5EA1E305-29D8-4cd0-9206-C013E00DCA46")]
    [ComVisible(true)]
    [ProgId("Bradevex.DBLibrary")]
    public class BradevexDBLibrary : IBradevexDBLibrary, INotificationObject, IHMMImportNotification
    {
        const string CurrentVersion = Manager.CurrentVersion;

        private const int WM_USER = 1024;

        private string lastErrorMessage;

        /// <summary>
        /// Set only by ConnectDatabase; each method that uses it checks for null first, and several
        /// record "_sqlManager not assigned" in that case.
        /// </summary>
        private Manager _sqlManager;

        /// <summary>
        /// Null until SetNotificationObject is called; while null, notifications are dropped.
        /// </summary>
        IBradevexDBNotificationObject internalNotificationObject;

        HMMImporterFramework importerFramework;

        public BradevexDBLibrary()
        {
            importerFramework = new HMMImporterFramework();
            // Needed so that ImportData and ImportDataByFilename pass this object to each importer
            // dll as its notification target.
            importerFramework.setListener(this);
        }


        //================================================================================================
        public bool CreateNewDatabase(DatabaseType databaseType, string filename, string databaseName, string serverName, string userName, string password, int port)
        {
            // Null arguments become empty strings, so the Manager constructor always receives
            // non-null text.
            if (filename == null)
                filename = String.Empty;

            if (databaseName == null)
                databaseName = String.Empty;

            if (serverName == null)
                serverName = String.Empty;

            if (userName == null)
                userName = String.Empty;

            if (password == null)
                password = String.Empty;

            // Kept local and never stored in _sqlManager, so a successful create does not connect
            // this object; ConnectDatabase is still needed afterwards.
            Manager sqlManager = new Manager(databaseType, filename, databaseName, serverName, userName, password, port);

            // create the database if it doesn't exist
            if (!sqlManager.DatabaseExists)
            {
                sqlManager.CreateDatabase();
            }

            // query to see if database needs to be upgraded
            if (sqlManager.NeedsUpgrade)
            {
                sqlManager.UpgradeDatabase();
            }

            // The result depends only on the final connection test: true clears the last error,
            // false copies the Manager's message.
            if (sqlManager.TestConnection())
            {
                lastErrorMessage = String.Empty;
                return true;
            }

            lastErrorMessage = sqlManager.ErrorMessage;
            return false;
        }

        public String ErrorMessage
        {
            get { return lastErrorMessage; }
        }

        public string ConnectDatabase(DatabaseType databaseType, string filename, string databaseName, string serverName, string userName, string password, int port)
        {
            if (filename == null)
                filename = String.Empty;

            if (databaseName == null)
                databaseName = String.Empty;

            if (serverName == null)
                serverName = String.Empty;

            if (userName == null)
                userName = String.Empty;

            if (password == null)
                password = String.Empty;

            _sqlManager = new Manager(databaseType, filename, databaseName, serverName, userName, password, port);
            _sqlManager.setListener(this);

            // The message is returned, not stored, so ErrorMessage still shows the outcome of an
            // earlier call.
            return _sqlManager.ErrorMessage;
        }

        //================================================================================================
        public string ServerDatabaseList()
        {
            if (_sqlManager != null)
            {
                string returnString = _sqlManager.ServerDatabaseList;
                lastErrorMessage = _sqlManager.ErrorMessage;
                return returnString;
            }

            // Without a connection the result is empty and the last error is left unchanged.
            return String.Empty;
        }

        public void UpgradeDatabase()
        {
            // Cleared first, so ErrorMessage reads empty when there is no connection or no upgrade
            // is needed.
            lastErrorMessage = String.Empty;
            if (_sqlManager != null)
            {
                if (_sqlManager.NeedsUpgrade)
                {
                    _sqlManager.UpgradeDatabase();
                    lastErrorMessage = _sqlManager.ErrorMessage;
                }
            }
        }

        public void DeleteDatabase()
        {
            if (_sqlManager != null)
            {
                _sqlManager.DeleteDatabase();
            }
        }

        public bool TestConnect()
        {
            if (_sqlManager != null)
            {
                bool val = _sqlManager.TestConnection();

                // Only a failed test updates the last error; a successful one leaves any older
                // message in place.
                if (!val)
                {
                    lastErrorMessage = _sqlManager.ErrorMessage;
                }

                return val;
            }

            lastErrorMessage = "_sqlManager not assigned";
            return false;
        }

        /// <summary>
        /// Reports only whether ConnectDatabase has been called; the database itself is not
        /// queried.
        /// </summary>
        public bool VerifyDatabase()
        {
            if (_sqlManager != null)
            {
                return true;
            }

            lastErrorMessage = "_sqlManager not assigned";
            return false;
        }

        public bool NeedsUpgrade()
        {
            if (_sqlManager != null)
                return _sqlManager.NeedsUpgrade;

            lastErrorMessage = "_sqlManager not assigned";
            return false;
        }

        /// <summary>
        /// Returns the constant copied from Manager.CurrentVersion, so no connection is needed and
        /// the stored database's version is not read.
        /// </summary>
        public string CurrentDBVersion()
        {
            return CurrentVersion;
        }

        public void SetNotificationObject(IBradevexDBNotificationObject notificationObject)
        {
            internalNotificationObject = notificationObject;
        }

        public void NotifyClient(int NotifyCode, string StringValue)
        {
            if (internalNotificationObject != null)
            {
                // Exceptions from the client's callback are caught and discarded, so the caller
                // carries on.
                try
                {
                    internalNotificationObject.NotifyClient(NotifyCode, StringValue);
                }
                catch (Exception ex)
                { }
            }
        }

        //================================================================================================
        public int ImportersCount()
        {
           return importerFramework.importerCount();
        }

        /// <summary>
        /// The index refers to the list built by ReadImporters; outside 0 to ImportersCount()-1 the
        /// List indexer throws ArgumentOutOfRangeException. Each call returns a fresh copy, so
        /// editing it leaves the cached entry unchanged.
        /// </summary>
        public IBradevexDBImporter GetImporter(int index)
        {
            HMMImporter importer;
            importer = importerFramework.getImporter(index);
            BradevexDBImporter comImporter = new BradevexDBImporter();
            comImporter.ImporterName = importer.ImporterName;
            comImporter.Filename = importer.Filename;

            return comImporter;
        }


        /// <summary>
        /// Appends to the framework's cache without clearing it, so reading the same folder twice
        /// lists each imp_*.dll twice.
        /// </summary>
        public void ReadImporters(string importerPath)
        {
            importerFramework.loadAvailableImporters(importerPath);
        }


        /// <summary>
        /// Reloads the dll at the cached path and runs its import with this object as listener;
        /// returns false when no HeliumImporter type can be created from it.
        /// </summary>
        public bool ImportUsingImporter(int index)
        {
            return importerFramework.ImportData(index);
        }


        public bool ImportUsingImporterByFilename(string filename)
        {
            return importerFramework.ImportDataByFilename(filename);
        }
       


        // Testing functions
        public bool TestConnectMSSQL()
        {
            // TestConnectMSSQL and TestConnectMYSQL both call TestServerConnection, so their
            // results do not differ.
            if (_sqlManager != null)
            {
                return _sqlManager.TestServerConnection();
            }

            lastErrorMessage = "_sqlManager not assigned";


            return false;
        }


        public bool TestConnectMYSQL()
        {
            if (_sqlManager != null)
            {
                return _sqlManager.TestServerConnection();
            }

            lastErrorMessage = "_sqlManager not assigned";


            return false;
        }

        public void TestNotify()
        {
        }


        public void ImportNotification(int NotifyCode, string StringValue)
        {
            // Unlike NotifyClient, this call is not wrapped in a try/catch, so a callback
            // exception reaches the importer.
            if (internalNotificationObject != null)
            { internalNotificationObject.NotifyClient(NotifyCode, StringValue); }

        }

    }
}

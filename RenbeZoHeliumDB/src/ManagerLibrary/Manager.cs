using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using MySqlConnector;
using RenbeZo.Helium.Results.Com;

namespace RenbeZo.Helium.DB.ManagerLibrary
{
    /// <summary>
    /// Reaches one database on a server of the given kind and keeps its schema (Schema.*.sql) at the
    /// current version. Every call that reaches the server leaves the text of its failure in
    /// ErrorMessage, or "" when it went well.
    /// </summary>
    public class Manager
    {
        public const string CurrentVersion = "3.03";

        /// <summary>
        /// The code with which the steps of create, upgrade and delete reach the listener
        /// (WM_USER + 1).
        /// </summary>
        public const int NotifyStep = 1025;

        private readonly DatabaseType databaseType;
        private readonly string filename;
        private readonly string databaseName;
        private readonly string serverName;
        private readonly string userName;
        private readonly string password;
        private readonly int port;
        private INotificationObject listener;
        private string errorMessage = string.Empty;

        /// <summary>
        /// Port 0 is the kind's default port. A filename, for MSSQL, is the database file to
        /// attach. The database is opened once, so that ErrorMessage tells whether it can be.
        /// </summary>
        public Manager(DatabaseType databaseType, string filename, string databaseName, string serverName, string userName, string password, int port)
        {
            this.databaseType = databaseType;
            this.filename = filename;
            this.databaseName = databaseName;
            this.serverName = serverName;
            this.userName = userName;
            this.password = password;
            this.port = port;
            TestConnection();
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
        }

        public void setListener(INotificationObject listener)
        {
            this.listener = listener;
        }

        private void Step(string text)
        {
            if (listener != null)
                listener.NotifyClient(NotifyStep, text);
        }

        private bool IsMySQL
        {
            get { return databaseType == DatabaseType.MySQL; }
        }

        private DbConnection Connection(bool toDatabase)
        {
            if (IsMySQL)
            {
                MySqlConnectionStringBuilder mysql = new MySqlConnectionStringBuilder();
                mysql.Server = serverName;
                mysql.Port = (uint)(port == 0 ? 3306 : port);
                mysql.UserID = userName;
                mysql.Password = password;
                // Each call opens the server anew, so that what it reports is the server's state now.
                mysql.Pooling = false;
                if (toDatabase)
                    mysql.Database = databaseName;
                return new MySqlConnection(mysql.ConnectionString);
            }
            SqlConnectionStringBuilder mssql = new SqlConnectionStringBuilder();
            mssql.DataSource = port == 0 ? serverName : serverName + "," + port;
            mssql.Pooling = false;
            if (userName.Length > 0)
            {
                mssql.UserID = userName;
                mssql.Password = password;
            }
            else
                mssql.IntegratedSecurity = true;
            if (toDatabase)
            {
                mssql.InitialCatalog = databaseName;
                if (filename.Length > 0)
                    mssql.AttachDBFilename = filename;
            }
            return new SqlConnection(mssql.ConnectionString);
        }

        /// <summary>
        /// The database name as an identifier of its server.
        /// </summary>
        private string Quoted
        {
            get
            {
                return IsMySQL ? "`" + databaseName.Replace("`", "``") + "`" : "[" + databaseName.Replace("]", "]]") + "]";
            }
        }

        /// <summary>
        /// Opens the server (or the database) and does the work there; a failure's text goes into
        /// ErrorMessage.
        /// </summary>
        private bool Run(bool toDatabase, Action<DbConnection> work)
        {
            try
            {
                using (DbConnection connection = Connection(toDatabase))
                {
                    connection.Open();
                    work(connection);
                }
                errorMessage = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// A command whose values are the parameters @p0, @p1...
        /// </summary>
        private static DbCommand Command(DbConnection connection, string sql, params object[] values)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = values[i];
                command.Parameters.Add(parameter);
            }
            return command;
        }

        private string Schema()
        {
            using (Stream stream = typeof(Manager).Assembly.GetManifestResourceStream(IsMySQL ? "Schema.MySQL.sql" : "Schema.MSSQL.sql"))
            using (StreamReader reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        private void StoreVersion(DbConnection connection)
        {
            Command(connection, "DELETE FROM schema_version").ExecuteNonQuery();
            Command(connection, "INSERT INTO schema_version (version) VALUES (@p0)", CurrentVersion).ExecuteNonQuery();
        }

        public bool DatabaseExists
        {
            get
            {
                object found = null;
                string sql = IsMySQL ? "SELECT SCHEMA_NAME FROM INFORMATION_SCHEMA.SCHEMATA WHERE SCHEMA_NAME = @p0"
                    : "SELECT name FROM sys.databases WHERE name = @p0";
                Run(false, connection => found = Command(connection, sql, databaseName).ExecuteScalar());
                return found != null;
            }
        }

        /// <summary>
        /// The database, its schema and the current version.
        /// </summary>
        public void CreateDatabase()
        {
            Step("Creating database " + databaseName);
            bool created;
            if (!IsMySQL && filename.Length > 0)
                created = Run(false, connection => Command(connection,
                    "DECLARE @sql NVARCHAR(MAX) = N'CREATE DATABASE ' + QUOTENAME(@p0) + N' ON (NAME = ' + QUOTENAME(@p0) + N', FILENAME = ' + QUOTENAME(@p1, '''') + N')'; EXEC (@sql)",
                    databaseName, filename).ExecuteNonQuery());
            else
                created = Run(false, connection => Command(connection, "CREATE DATABASE " + Quoted).ExecuteNonQuery());
            if (!created)
                return;
            Step("Creating the tables");
            if (Run(true, connection => Command(connection, Schema()).ExecuteNonQuery()))
            {
                Step("Storing version " + CurrentVersion);
                Run(true, StoreVersion);
            }
        }

        /// <summary>
        /// True when no version is stored, or one below the current version.
        /// </summary>
        public bool NeedsUpgrade
        {
            get
            {
                string stored = null;
                Run(true, connection => stored = Convert.ToString(Command(connection, "SELECT MAX(version) FROM schema_version").ExecuteScalar(), CultureInfo.InvariantCulture));
                decimal version;
                return !decimal.TryParse(stored, NumberStyles.Number, CultureInfo.InvariantCulture, out version)
                    || version < decimal.Parse(CurrentVersion, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Brings the schema up (what is missing is made) and stores the current version.
        /// </summary>
        public void UpgradeDatabase()
        {
            Step("Upgrading database " + databaseName);
            if (Run(true, connection => Command(connection, Schema()).ExecuteNonQuery()))
            {
                Step("Storing version " + CurrentVersion);
                Run(true, StoreVersion);
            }
        }

        /// <summary>
        /// Whether the database opens.
        /// </summary>
        public bool TestConnection()
        {
            return Run(true, connection => { });
        }

        /// <summary>
        /// Whether the server answers.
        /// </summary>
        public bool TestServerConnection()
        {
            return Run(false, connection => { });
        }

        /// <summary>
        /// The server's databases, one name a line.
        /// </summary>
        public string ServerDatabaseList
        {
            get
            {
                List<string> names = new List<string>();
                Run(false, connection =>
                {
                    using (DbDataReader reader = Command(connection, IsMySQL ? "SHOW DATABASES" : "SELECT name FROM sys.databases ORDER BY name").ExecuteReader())
                        while (reader.Read())
                            names.Add(reader.GetString(0));
                });
                return string.Join(Environment.NewLine, names.ToArray());
            }
        }

        public void DeleteDatabase()
        {
            Step("Deleting database " + databaseName);
            Run(false, connection => Command(connection, "DROP DATABASE " + Quoted).ExecuteNonQuery());
        }
    }
}

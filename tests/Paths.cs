using System;
using System.IO;
using System.Net;
using Xunit;

// The stand-in, the plugins' settings and the temp folder are shared: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackEnd.Tests
{
    /// <summary>
    /// Folders of the checkout that the tests use.
    /// </summary>
    static class Paths
    {
        public static string Root
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "BackEnd.slnx")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        public static string Plugins
        {
            get { return Path.Combine(Path.Combine(Root, "build"), "plugins"); }
        }

        public static string Importers
        {
            get { return Path.Combine(Path.Combine(Root, "build"), "importers"); }
        }
    }

    /// <summary>
    /// The MariaDB (MySQL) server of the database tests: BACKEND_DB_SERVER, BACKEND_DB_PORT,
    /// BACKEND_DB_USER and BACKEND_DB_PASSWORD, by default the one that test.sh sets up.
    /// </summary>
    static class Db
    {
        static string Setting(string name, string fallback)
        {
            return Environment.GetEnvironmentVariable(name) ?? fallback;
        }

        public static string Server { get { return Setting("BACKEND_DB_SERVER", "127.0.0.1"); } }
        public static int Port { get { return int.Parse(Setting("BACKEND_DB_PORT", "3306")); } }
        public static string User { get { return Setting("BACKEND_DB_USER", "backend"); } }
        public static string Password { get { return Setting("BACKEND_DB_PASSWORD", "backend"); } }
    }

    /// <summary>
    /// The web services stand-in, started once in this process on a free loopback port and made
    /// the proxy of every web request.
    /// </summary>
    static class StandIn
    {
        private static WebServices.Server server;

        public static WebServices.Server Start()
        {
            lock (typeof(StandIn))
            {
                if (server == null)
                {
                    server = WebServices.Server.Start(0);
                    WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + server.Port);
                }
                return server;
            }
        }
    }
}

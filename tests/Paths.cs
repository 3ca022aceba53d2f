using System.IO;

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
                string dir = System.AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "BackEnd.slnx")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        public static string Plugins
        {
            get { return Path.Combine(Path.Combine(Root, "build"), "plugins"); }
        }
    }
}

using System;
using System.IO;
using RenbeZo;

namespace Example
{
    /// <summary>
    /// configure FOLDER INDEX: the plugin's settings; prints what ConfigurePlugin returns (J2).
    /// picture URL: DownloadPicture; prints the file it saved, or "" (J5).
    /// </summary>
    static class Configure
    {
        public static int Run(string[] args)
        {
            BradevexPluginManager manager = new BradevexPluginManager();
            manager.Initialize(Path.GetFullPath(args[0]));
            Console.WriteLine(manager.ConfigurePlugin(int.Parse(args[1])));
            return 0;
        }

        public static int Picture(string[] args)
        {
            Console.WriteLine(new BradevexPluginManager().DownloadPicture(args[0]));
            return 0;
        }
    }
}

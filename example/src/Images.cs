using System;
using System.IO;
using RenbeZo;

namespace Example
{
    /// <summary>
    /// images [-n N] FOLDER INDEX ARTIST [ALBUM]: the plugin's image search; the callback prints
    /// each match and answers false on the Nth, so the plugin hands on at most N (all when -n is
    /// not given) (J3).
    /// </summary>
    static class Images
    {
        class PrintingCallback : IBradevexPluginCOMCallback
        {
            public int Left;

            public bool NotifyClient(IBradevexImageMatchInfoCOM match)
            {
                Console.WriteLine("{0}\t{1}x{2}\t{3}\t{4}\t{5}\t{6}\t{7}", match.Description, match.Width, match.Height,
                    match.FullSizeURL, match.SourceURL, match.ThumbnailFile, match.ImageType, match.Source);
                Left--;
                return Left > 0;
            }
        }

        public static int Run(string[] args)
        {
            PrintingCallback callback = new PrintingCallback();
            callback.Left = int.MaxValue;
            int at = 0;
            if (args[0] == "-n")
            {
                callback.Left = int.Parse(args[1]);
                at = 2;
            }
            BradevexPluginManager manager = new BradevexPluginManager();
            manager.Initialize(Path.GetFullPath(args[at]));
            int index = int.Parse(args[at + 1]);
            if (args.Length > at + 3)
                manager.MultiDownloadAlbum(index, 0, args[at + 2], args[at + 3], callback);
            else
                manager.MultiDownloadArtist(index, 0, args[at + 2], callback);
            return 0;
        }
    }
}

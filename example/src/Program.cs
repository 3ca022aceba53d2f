/*
 * Maps each command word to the static method that handles it, removes the word and passes the
 * remaining arguments on; the handler's return value becomes the process exit code.
 */
using System;
using System.Collections.Generic;

namespace Example
{
    /// <summary>
    /// One command per library: example COMMAND ARGS...
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            Dictionary<string, Func<string[], int>> commands = new Dictionary<string, Func<string[], int>>();
            commands["plugins"] = Plugins.Run;
            commands["lyrics"] = Lyrics.Run;
            commands["images"] = Images.Run;
            commands["lookup"] = Lookup.Run;
            commands["configure"] = Configure.Run;
            commands["picture"] = Configure.Picture;
            commands["puid"] = Puid.Run;
            commands["scrobble"] = Scrobble.Run;
            commands["db"] = Database.Run;
            commands["import"] = Database.Import;
            commands["fn2t"] = FilenameToTag.Run;
            commands["mtp"] = Mtp.Run;
            commands["ipod"] = Ipod.Run;

            // With no arguments, or with a word that is not a key (matched case-sensitively), the
            // usage line lists every command and Main returns 2.
            if (args.Length == 0 || !commands.ContainsKey(args[0]))
            {
                Console.WriteLine("usage: Example.exe <" + string.Join("|", new List<string>(commands.Keys).ToArray()) + "> ARGS...");
                return 2;
            }
            // Handlers index their own arguments from 0; e.g. "db mysql host" gives rest =
            // {"mysql", "host"}.
            string[] rest = new string[args.Length - 1];
            Array.Copy(args, 1, rest, 0, rest.Length);
            return commands[args[0]](rest);
        }
    }
}

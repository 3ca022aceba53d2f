/*
 * Sends one action to the scrobbling library after setting the user and password from the first
 * two arguments. Run wraps Call so that an exception thrown during the action prints the action
 * name and the exception's type name, and returns 1. Successful actions print "sent", except ip,
 * which prints the address instead.
 */
using System;
using RenbeZo;

namespace Example
{
    /// <summary>
    /// scrobble USER PASSWORD ACTION ARGS (J17-J19):
    ///   love|ban|playlist ARTIST TITLE | tagtrack|tagartist ARTIST TITLE TAG | twitter TWEET | ip
    /// For twitter, USER and PASSWORD are the Twitter account's.
    /// </summary>
    static class Scrobble
    {
        public static int Run(string[] args)
        {
            BradevexASLib lib = new BradevexASLib();
            // Credentials are set once, before the action; twitter passes the same two values
            // again on its own call.
            lib.SetUserData(args[0], args[1]);
            try
            {
                return Call(lib, args);
            }
            catch (Exception ex)
            {
                // Only the exception's type name is printed, not its message.
                Console.WriteLine(args[2] + " failed: " + ex.GetType().Name);
                return 1;
            }
        }

        static int Call(BradevexASLib lib, string[] args)
        {
            switch (args[2])
            {
                case "love":
                    lib.LoveTrack(args[3], args[4]);
                    break;
                case "ban":
                    lib.BanTrack(args[3], args[4]);
                    break;
                case "playlist":
                    lib.AddToLastFMPlaylist(args[3], args[4]);
                    break;
                case "tagtrack":
                    lib.TagTrack(args[3], args[4], args[5]);
                    break;
                case "tagartist":
                    lib.TagArtist(args[3], args[4], args[5]);
                    break;
                case "twitter":
                    // For this action args[0] and args[1] are the Twitter account's credentials,
                    // passed directly with the tweet text.
                    lib.UpdateTwitter(args[0], args[1], args[3]);
                    break;
                case "ip":
                    // ip prints its result and returns 0 without the "sent" line.
                    Console.WriteLine(lib.getMachineIP());
                    return 0;
                default:
                    // An unknown action returns 2 after SetUserData but before any other library
                    // call.
                    Console.WriteLine("unknown action: " + args[2]);
                    return 2;
            }
            Console.WriteLine(args[2] + " sent");
            return 0;
        }
    }
}

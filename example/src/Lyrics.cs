using System;
using ElPlayerNet;

namespace Example
{
    /// <summary>
    /// lyrics ARTIST TITLE: asks the lyrics application for the song, then closes it (J15).
    /// </summary>
    static class Lyrics
    {
        public static int Run(string[] args)
        {
            BradevexElPlayerNet player = new BradevexElPlayerNet();
            try
            {
                player.FindLyrics(args[0], args[1]);
                player.FinalizeApp();
            }
            catch (Exception ex)
            {
                // Without COM (Mono) the lyrics application can't be reached.
                Console.WriteLine("lyrics application: " + ex.Message);
                return 1;
            }
            Console.WriteLine("FindLyrics and FinalizeApp returned");
            return 0;
        }
    }
}

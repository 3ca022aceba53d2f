using System;

namespace Example
{
    /// <summary>
    /// puid FILE.wav: the WAV's fingerprint looked up to a PUID; "" when it fails (J16).
    /// </summary>
    static class Puid
    {
        public static int Run(string[] args)
        {
            string puid = ImGenPUID.IMGenPUID.getPUID(args[0]);
            Console.WriteLine("PUID: \"{0}\"", puid);
            return puid.Length > 0 ? 0 : 1;
        }
    }
}

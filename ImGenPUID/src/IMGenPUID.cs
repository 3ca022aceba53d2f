/*
 * Turns a WAV file path into a PUID string by fingerprinting the file and querying the lookup
 * service with empty metadata.
 */
using System;

namespace ImGenPUID
{
    public class IMGenPUID
    {
        public static string getPUID(string filename)
        {
            try
            {
                PUIDExtractor extractor = new PUIDExtractor();
                MetaData information = new MetaData();
                MipRequest fingerprint = extractor.GetFingerprint(filename, information);
                return extractor.FetchPuid(fingerprint);
            }
            catch (Exception ex)
            {
                // Any failure is printed and turned into an empty string.
                Console.WriteLine(ex.Message);
                return string.Empty;
            }
        }
    }
}

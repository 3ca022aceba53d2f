using System;

namespace ImGenPUID
{
    public class IMGenPUID
    {
        /// <summary>
        /// Fingerprints the file with empty metadata and looks up its id. Every failure is printed
        /// and turned into an empty string, so callers never see an exception.
        /// </summary>
        public static string getPUID(string filename)
        {
            try
            {
                ImGenPUID.PUIDExtractor extractor = new ImGenPUID.PUIDExtractor();
                ImGenPUID.MetaData information = new ImGenPUID.MetaData();
                ImGenPUID.MipRequest fingerprint = new ImGenPUID.MipRequest();
                
                fingerprint = extractor.GetFingerprint(filename, information);
                return extractor.FetchPuid(fingerprint);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return string.Empty;
            }
        }
    }
}

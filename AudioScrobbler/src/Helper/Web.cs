/*
 * Static helpers for building request bodies: an MD5 hex digest of a string, and escaping of XML
 * special characters.
 */
using System;
using System.Text;
using System.Security.Cryptography;



namespace Helper
{
    public class Web
    {
        /// <summary>
        /// The MD5 hash of the given string, as a 32-character hex string.
        /// </summary>
        /// <param name="strToEncrypt"></param>
        /// <returns></returns>
        public static string MD5Hash(string strToEncrypt)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] bytes = encoding.GetBytes(strToEncrypt);

            MD5CryptoServiceProvider cryptoTransformMD5 =
                new MD5CryptoServiceProvider();

            byte[] hash = cryptoTransformMD5.ComputeHash(bytes);

            string retval = "";
            for (int i = 0; i < hash.Length; i++)
                retval += Convert.ToString(hash[i], 16).PadLeft(2, '0');

            return retval.PadLeft(32, '0');
        }


        /// <summary>
        /// The XML encode.
        /// </summary>
        /// <param name="strToEncode"></param>
        /// <returns></returns>
        public static string XMLEncode(string strToEncode)
        {
            string retval = "";

            // A null argument throws here. For example, AC/DC & <Live> becomes AC/DC &amp;
            // &lt;Live&gt;, and both quote characters are escaped as well.
            foreach (char c in strToEncode)
            {

                switch (c)
                {
                    case '\"': retval = retval + "&quot;"; break;
                    case '\'': retval = retval + "&apos;"; break;
                    case '&': retval += "&amp;"; break;
                    case '>': retval += "&gt;"; break;
                    case '<': retval += "&lt;"; break;
                    default: retval = retval + c; break;
                }
            }
            return retval;
        }

    }
}

using System;
using System.IO;
using System.Net;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenbeZo
{
    /// <summary>
    /// Utilities to download artwork and html info from the web
    /// </summary>
    public class WebUtils
    {
        /// <summary>
        /// Obtains a generator stream from a URL to read (HTML data for example)
        /// </summary>
        /// <param name="url">URL to be read</param>
        /// <returns>Generator stream to be used to read from HTML</returns>
        public static Stream GetStreamFromUrl(string url)
        {
            // The WebClient is not disposed here. The caller owns the returned stream and must
            // close it.
            return new WebClient().OpenRead(url);
        }

        /// <summary>
        /// Downloads entire HTML text from webserver
        /// </summary>
        /// <param name="url">Complete URL to download</param>
        /// <returns>HTML string</returns>
        public static string GetHtml(string url)
        {
            string html = string.Empty;
            // Disposing the reader also closes the downloaded stream. The text is decoded as UTF-8
            // unless a byte order mark says otherwise.
            using (StreamReader reader = new StreamReader(GetStreamFromUrl(url)))
            {
                html = reader.ReadToEnd();
            }
            return html;
        }

        /// <summary>
        /// Downloads an image from myspace (and other sources too) to disk.
        /// </summary>
        /// <param name="url">Complete URL to download</param>
        /// <param name="resultingFilename">Output path+filename</param>
        public static bool GetImageFromURL(string url, ref string resultingFilename)
        {
            // Only the empty string is checked. A null url reaches WebRequest.Create and throws
            // ArgumentNullException, which the ArgumentException handler below turns into false.
            if (url == string.Empty) return false;

            try
            {
                WebRequest req = WebRequest.Create(url);
                Image img;
                // The image is decoded from a copy of the response, which stays open as long as
                // the image needs it.
                MemoryStream data = new MemoryStream();
                using (WebResponse resp = req.GetResponse())
                {
                    resp.GetResponseStream().CopyTo(data);
                }
                img = System.Drawing.Image.FromStream(data);
                try
                {
                    //set resultingFilename to be equal to the format of the image in Internet
                    if (img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Bmp.Guid)
                        resultingFilename = Path.ChangeExtension(resultingFilename, ".bmp");
                    if (img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Gif.Guid)
                        resultingFilename = Path.ChangeExtension(resultingFilename, ".gif");
                    if (img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Jpeg.Guid)
                        resultingFilename = Path.ChangeExtension(resultingFilename, ".jpg");
                    if (img.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.Png.Guid)
                        resultingFilename = Path.ChangeExtension(resultingFilename, ".png");
                    img.Save(resultingFilename);
                }
                finally
                {
                    img.Dispose();
                }
                return true;
            }
            catch (WebException)
            {
                return false;
            }
            catch (System.ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Downloads an image from myspace (and other sources too) to disk.
        /// </summary>
        /// <param name="url">Complete URL to download</param>
        /// <param name="resultingFilename">Output path+filename</param>
        public static bool GetImageFromURL(
            string url, string resultingFilename,
            out int Width, out int Height)
        {
            try
            {
                WebRequest req = WebRequest.Create(url);
                MemoryStream data = new MemoryStream();
                using (WebResponse resp = req.GetResponse())
                {
                    resp.GetResponseStream().CopyTo(data);
                }
                using (Image img = System.Drawing.Image.FromStream(data))
                {
                    // The size is read before saving, so it describes the downloaded image even if
                    // the save fails.
                    Width = img.Width;
                    Height = img.Height;
                    // The image is saved under the given name as is, with no extension adjustment.
                    img.Save(resultingFilename);
                }
                return true;
            }
            catch (WebException)
            {
                // Both out values must be set on every return path, so they are reset to 0 on
                // failure.
                Width = 0;
                Height = 0;
                return false;
            }
            catch (System.ArgumentException)
            {
                Width = 0;
                Height = 0;
                return false;
            }
        }

        /// <summary>
        /// Downloads an image from myspace (and other sources too).
        /// </summary>
        /// <param name="url">Complete URL to download</param>
        public static Image GetImageFromURL(string url)
        {
            try
            {
                WebRequest req = WebRequest.Create(url);
                Image img;
                MemoryStream data = new MemoryStream();
                using (WebResponse resp = req.GetResponse())
                {
                    resp.GetResponseStream().CopyTo(data);
                }
                img = System.Drawing.Image.FromStream(data);
                // The caller owns the returned Image and must dispose it.
                return img;
            }
            catch (WebException exc)
            {
                // Both failure kinds become a WebException with the URL in the message and the
                // original exception as InnerException.
                throw new System.Net.WebException(
                    string.Format("Failed to download the image at '{0}'", url),
                    exc);
            }
            catch (System.ArgumentException exc)
            {
                throw new System.Net.WebException(
                    string.Format("Failed to retrieve the image at '{0}'", url),
                    exc);
            }
        }
    }
}

// STAND-IN (stubs/WebServices): the pictures the catalogue hands out.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml.Linq;

namespace WebServices
{
    /// <summary>
    /// Every catalogue image URL answers with a blank placeholder of the image's size, in the format
    /// that its extension names (.png, .gif, .bmp; JPEG otherwise).
    /// </summary>
    class Images
    {
        private readonly Catalogue catalogue;

        public Images(Server server)
        {
            catalogue = server.Catalogue;
            server.First = Serve;
        }

        private Response Serve(Request request)
        {
            XElement image = catalogue.FindImage(request.Url);
            if (image == null)
                return null;
            return Draw(int.Parse(Catalogue.Attr(image, "width")), int.Parse(Catalogue.Attr(image, "height")), request.Url);
        }

        /// <summary>
        /// A blank picture of that size, in the format that the URL's extension names.
        /// </summary>
        public static Response Draw(int width, int height, Uri url)
        {
            ImageFormat format = ImageFormat.Jpeg;
            string type = "image/jpeg";
            switch (Path.GetExtension(url.AbsolutePath).ToLowerInvariant())
            {
                case ".png": format = ImageFormat.Png; type = "image/png"; break;
                case ".gif": format = ImageFormat.Gif; type = "image/gif"; break;
                case ".bmp": format = ImageFormat.Bmp; type = "image/bmp"; break;
            }
            using (Bitmap bitmap = new Bitmap(width, height))
            using (MemoryStream stream = new MemoryStream())
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(Color.White);
                bitmap.Save(stream, format);
                Response response = new Response();
                response.ContentType = type;
                response.Body = stream.ToArray();
                return response;
            }
        }
    }
}

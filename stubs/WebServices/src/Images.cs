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
            ImageFormat format = ImageFormat.Jpeg;
            string type = "image/jpeg";
            switch (Path.GetExtension(request.Url.AbsolutePath).ToLowerInvariant())
            {
                case ".png": format = ImageFormat.Png; type = "image/png"; break;
                case ".gif": format = ImageFormat.Gif; type = "image/gif"; break;
                case ".bmp": format = ImageFormat.Bmp; type = "image/bmp"; break;
            }
            using (Bitmap bitmap = new Bitmap(int.Parse(Catalogue.Attr(image, "width")), int.Parse(Catalogue.Attr(image, "height"))))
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

// STAND-IN (stubs/WebServices): Twitter's status update (twitter.com /statuses/update.xml).
using System;
using System.Text;
using System.Web;
using System.Xml.Linq;

namespace WebServices
{
    /// <summary>
    /// A POST with a Twitter user's Basic credentials records the status and answers it as XML;
    /// a wrong user or password gets 401.
    /// </summary>
    class Twitter
    {
        private readonly Server server;
        /// <summary>
        /// Ids here count up from 1 for each stub instance, whereas Twitter's status ids are large
        /// and unique across the whole service.
        /// </summary>
        private int nextId = 1;

        public Twitter(Server server)
        {
            this.server = server;
            server.Register("twitter.com", Update);
        }

        private Response Update(Request request)
        {
            if (request.Url.AbsolutePath != "/statuses/update.xml" || request.Method != "POST")
                return null;
            string authorization = request.Headers["Authorization"] ?? "";
            string[] credentials = authorization.StartsWith("Basic ")
                ? Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(new char[] { ':' }, 2)
                : new string[0];
            if (credentials.Length != 2 || server.Catalogue.Password("twitter", credentials[0]) != credentials[1])
            {
                server.Record("twitter: refused");
                return Response.Text(401, "text/xml", "<hash><error>Could not authenticate you.</error></hash>");
            }
            string status = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(request.Body))["status"] ?? "";
            server.Record("twitter " + credentials[0] + ": " + status);
            return Response.Xml(new XElement("status",
                new XElement("created_at", DateTime.UtcNow.ToString("ddd MMM dd HH:mm:ss +0000 yyyy")),
                new XElement("id", nextId++),
                new XElement("text", status),
                new XElement("user", new XElement("screen_name", credentials[0]))));
        }
    }
}

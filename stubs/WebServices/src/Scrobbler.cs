// STAND-IN (stubs/WebServices): the Audioscrobbler radio handshake and XML-RPC service
// (ws.audioscrobbler.com /radio/handshake.php and /1.0/rw/xmlrpc.php).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace WebServices
{
    /// <summary>
    /// The handshake gives a session to a last.fm user of the catalogue whose passwordmd5 fits,
    /// "session=BADAUTH" otherwise. An XML-RPC call (loveTrack, banTrack, addTrackToUserPlaylist,
    /// tagTrack, tagArtist, tagAlbum) is checked (user, and the MD5 of the password's MD5 and the
    /// challenge), recorded, and answered "OK"; otherwise a fault.
    /// </summary>
    class Scrobbler
    {
        private readonly Server server;

        public Scrobbler(Server server)
        {
            this.server = server;
            server.Register("ws.audioscrobbler.com", Answer);
        }

        public static string MD5(string text)
        {
            using (MD5 md5 = System.Security.Cryptography.MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")).ToArray());
        }

        private Response Answer(Request request)
        {
            if (request.Url.AbsolutePath == "/radio/handshake.php")
                return Handshake(request);
            if (request.Url.AbsolutePath == "/1.0/rw/xmlrpc.php" && request.Method == "POST")
                return XmlRpc(request);
            return null;
        }

        private string PasswordMd5(string user)
        {
            string password = server.Catalogue.Password("last.fm", user);
            return password == null ? null : MD5(password);
        }

        private Response Handshake(Request request)
        {
            string user = request.Arg("username");
            string md5 = PasswordMd5(user);
            if (md5 == null || md5 != request.Arg("passwordmd5").ToLowerInvariant())
            {
                server.Record("handshake " + user + ": BADAUTH");
                return Response.Text(200, "text/plain", "session=BADAUTH\n");
            }
            server.Record("handshake " + user + ": OK");
            // The session is built from the user and the current time and is never stored, so
            // XmlRpc checks no session. The subscriber value is always 0 here, where the public
            // service reports the account's real status.
            return Response.Text(200, "text/plain", "session=" + MD5(user + DateTime.UtcNow.Ticks) + "\nstream_url=http://ws.audioscrobbler.com/radio/stream\nsubscriber=0\nbase_url=ws.audioscrobbler.com\nbase_path=/radio\n");
        }

        private static Response Fault(int code, string message)
        {
            return Response.Xml(new XElement("methodResponse", new XElement("fault", new XElement("value", new XElement("struct",
                new XElement("member", new XElement("name", "faultCode"), new XElement("value", new XElement("int", code))),
                new XElement("member", new XElement("name", "faultString"), new XElement("value", new XElement("string", message))))))));
        }

        private Response XmlRpc(Request request)
        {
            XElement call = XElement.Parse(Encoding.UTF8.GetString(request.Body));
            string method = (string)call.Element("methodName");
            // Each param is a string, or an array of strings (the tags) joined with ", ".
            List<string> args = call.Element("params").Elements("param").Select(p => p.Element("value")).Select(v => v.Element("array") != null
                ? string.Join(", ", v.Descendants("string").Select(s => s.Value).ToArray())
                : v.Value).ToList();
            if (args.Count < 4)
                return Fault(2, "Invalid parameters");
            string md5 = PasswordMd5(args[0]);
            // Only the MD5 of the password's MD5 joined to the challenge is compared, so any
            // challenge value is accepted once that hash fits.
            if (md5 == null || MD5(md5 + args[1]) != args[2])
            {
                server.Record(method + " " + args[0] + ": refused");
                return Fault(4, "Authentication failed");
            }
            string what;
            switch (method)
            {
                case "loveTrack":
                case "banTrack":
                case "addTrackToUserPlaylist":
                    what = args[3] + " - " + args[4];
                    break;
                case "tagTrack":
                case "tagAlbum":
                    what = args[3] + " - " + args[4] + " [" + args[5] + "] " + args[6];
                    break;
                case "tagArtist":
                    what = args[3] + " [" + args[4] + "] " + args[5];
                    break;
                default:
                    return Fault(1, "Unknown method " + method);
            }
            server.Record(method + " " + args[0] + ": " + what);
            return Response.Xml(new XElement("methodResponse", new XElement("params", new XElement("param",
                new XElement("value", new XElement("string", "OK"))))));
        }
    }
}

// STAND-IN (stubs/WebServices): the MusicDNS fingerprint lookup (ofa.musicdns.org).
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Xml.Linq;

namespace WebServices
{
    /// <summary>
    /// POST /ofa/1/track: the PUID of the request's fingerprint (fpt). The same fingerprint always
    /// gets the same PUID and a new one a new PUID, kept while the server runs; a request without
    /// client id (cid) or fingerprint gets an error.
    /// </summary>
    class MusicDns
    {
        private static readonly XNamespace ns = "http://musicbrainz.org/ns/mmd-1.0#";
        private readonly Server server;
        private readonly Dictionary<string, string> puids = new Dictionary<string, string>();

        public MusicDns(Server server)
        {
            this.server = server;
            server.Register("ofa.musicdns.org", Track);
        }

        private Response Track(Request request)
        {
            if (request.Url.AbsolutePath != "/ofa/1/track" || request.Method != "POST")
                return null;
            // A form body: split on '&' and the first '=', each value URL-decoded.
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string pair in Encoding.ASCII.GetString(request.Body).Trim().Split('&'))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0)
                    fields[pair.Substring(0, equals)] = HttpUtility.UrlDecode(pair.Substring(equals + 1));
            }
            string clientId, print;
            if (!fields.TryGetValue("cid", out clientId) || clientId.Length == 0)
                return Response.Text(400, "text/plain", "Error: invalid client id");
            if (!fields.TryGetValue("fpt", out print) || print.Length == 0)
                return Response.Text(400, "text/plain", "Error: missing fingerprint");

            string puid;
            lock (puids)
            {
                if (!puids.TryGetValue(print, out puid))
                {
                    puid = Guid.NewGuid().ToString();
                    puids[print] = puid;
                }
            }
            server.Record("puid " + puid + " for a print of " + print.Length + " characters, " + fields["dur"] + " ms");
            return Response.Xml(new XElement(ns + "metadata",
                new XElement(ns + "track", new XElement(ns + "puid-list", new XElement(ns + "puid", new XAttribute("id", puid))))));
        }
    }
}

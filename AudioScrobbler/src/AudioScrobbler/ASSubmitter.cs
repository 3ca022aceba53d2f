/*
 * Sends love, ban, add-to-playlist and tag requests for a track to the Audioscrobbler XML-RPC
 * service and maps each reply to a Response value. Credentials come from the two-argument
 * constructor or from SetUser, which runs the handshake first. The two-argument Submit refuses to
 * run until one of these has set the initialized flag. Submit picks a random challenge, and the
 * private senders build an XML body whose auth token is the MD5 of the stored password hash plus
 * that challenge. XmlRpc posts it with its own retries, and a failure counter shared across calls
 * makes Submit answer Unreachable after repeated failed tag submissions.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Text;

using System.Security.Cryptography;
using System.Xml;
using System.Web;
using Helper;
using RenbeZo;

namespace AudioScrobbler
{
	/// <summary>
	/// Submit tracks, artists, albums to audioscrobbler.
	/// </summary>
	public class ASSubmitter
	{
		private String userName;
		private String password;
		/// <summary>
		/// Counts failed tag attempts across calls. Only SubmitArtistAlbumTrack changes it, adding
		/// one per failed attempt and clearing it on success; Submit clears it when it answers
		/// Unreachable.
		/// </summary>
		private short successivefails;
        /// <summary>
        /// True after the credential constructor or after a handshake that returned Ok. SetUser
        /// clears it before handshaking, and only the two-argument Submit reads it.
        /// </summary>
        private bool initialized = false;
        /// <summary>
        /// Bounds both the per-call loop in SubmitArtistAlbumTrack (3 attempts) and the extra
        /// retries in XmlRpc (3 beyond the first, so 4 posts).
        /// </summary>
        private int NB_RETRIES =3;
        private Random random = new Random();

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public ASSubmitter()
		{
			// This is a process-wide default, so every later HttpWebRequest in the process, not
			// only this class's, sends its POST body without waiting for a 100-Continue reply.
			ServicePointManager.Expect100Continue = false;
		}
		
		/// <summary>
		/// Test a login on AudioScobbler
		/// </summary>
		/// <param name="userName">The user to identify is App data</param>
		/// <param name="passwordMd5">The user password MD5 hash</param>
		public ASSubmitter(String userName, String passwordMd5)
			: this()
		{
			// No handshake is made here; the credentials are taken as valid and the object is
			// marked initialized at once.
			this.userName = userName;
			this.password = passwordMd5;	
            initialized = true;
		}
		#endregion


		#region Private Methods
		/// <summary>
        /// Handshake with audioscrobbler.
		/// </summary>
		/// <returns>
        ///  Possible results:
        ///  OK                       - continue with the rest of registration
        ///  BANNED                   - don't register, app has been banned
        ///  BADAUTH                  - don't register, bad userName or password
        ///  BADTIME                  - don't register, system clock is too out of date
        ///  FAILED                   - don't register, some other reason
		/// </returns>
		private HandshakeResponse handshake()
		{
			HandshakeResponse response = HandshakeResponse.Unknown;
			string url;

			// Only the user name is URL-encoded; the password is appended as given, and callers in
			// this code pass the hex digest from Web.MD5Hash.
			url = "http://ws.audioscrobbler.com/radio/handshake.php?version=1.0.9.6&platform=win32&username=" 
				+ HttpUtility.UrlEncode(userName) 
				+ "&passwordmd5=" + this.password + "&language=en";


			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
			HttpWebResponse resp = null;
			
            String responseString = "";
            try
            {
                // GetResponse throws a WebException for error status codes and network failures,
                // and the catch below turns every exception into Unreachable.
                resp = (HttpWebResponse)req.GetResponse();
                StreamReader reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8);

                if (resp.StatusCode == HttpStatusCode.OK)
                {
                    responseString = reader.ReadToEnd();

                    // The specific error prefixes must be tested before the bare session= prefix,
                    // which all of them also match; reversing the order would report every reply
                    // as Ok.
                    if (responseString.StartsWith("session=BANNED"))
                        response = HandshakeResponse.Banned;
                    else if (responseString.StartsWith("session=BADAUTH"))
                        response = HandshakeResponse.Badauth;
                    else if (responseString.StartsWith("session=BADTIME"))
                        response = HandshakeResponse.BadTime;
                    else if (responseString.StartsWith("session=FAILED"))
                        response = HandshakeResponse.Failed;
                    else if (responseString.StartsWith("session="))
                    {
                        response = HandshakeResponse.Ok;
                        initialized = true;
                    }
                }
                reader.Close();
            }
            catch (Exception )
            {
                return HandshakeResponse.Unreachable;
            }

            return response;
		}

        /// <summary>
        /// Posts a loveTrack call through XmlRpc without the per-call retry loop used for tags. It
        /// succeeds only when the whole reply's text is exactly OK, and any exception, including
        /// the ASException XmlRpc throws after its retries, yields Failed. AddTrackToPlaylist and
        /// BanTrack follow the same flow, and none of the three touches the failure counter.
        /// </summary>
        private Response LoveTrack(ASTrack track, string challenge)
        {
            Response response;
            try
            {
                XmlDocument document = XmlRpc(CreateSubmissionXML(track, challenge, "loveTrack"));
                if (document.InnerText.Equals("OK"))
                {
                    response = Response.Submitted;
                }
                else
                {
                    response = Response.Failed;
                }

            }
            catch
            {
                response = Response.Failed;
            }

            return response;
        }

        private Response AddTrackToPlaylist(ASTrack track, string challenge)
        {
            Response response;
            try
            {
                XmlDocument document = XmlRpc(CreateSubmissionXML(track, challenge, "addTrackToUserPlaylist"));
                if (document.InnerText.Equals("OK"))
                {
                    response = Response.Submitted;
                }
                else
                {
                    response = Response.Failed;
                }

            }
            catch
            {
                response = Response.Failed;
            }

            return response;
        }

        private Response BanTrack(ASTrack track, string challenge)
        {
            
            Response response;
            try
            {
                XmlDocument document = XmlRpc(CreateSubmissionXML(track, challenge, "banTrack"));
                if (document.InnerText.Equals("OK"))
                {
                    response = Response.Submitted;
                }
                else
                {
                    response = Response.Failed;
                }

            }
            catch
            {
                response = Response.Failed;
            }

            return response;
        }

        private Response SubmitArtistAlbumTrack(ASTrack track, string tag, SubmitType submittype, string challenge)
        {
            // Love, Ban, AddToPlaylist and Unknown are rejected here; when reached through Submit,
            // the exception is caught there and becomes Failed.
            if ((submittype != SubmitType.Album)
               && (submittype != SubmitType.Artist)
               && (submittype != SubmitType.Track))
            {
                throw new ASException("The SubmitArtistAlbumTrack method can only be called for Artist, Album or Track. " + submittype + " is not supported");
            }
          
            // set the list of tags
            List<string> tags = new List<string>();
            // Only one tag is sent per call, though getSubmissionXML writes every list entry into
            // the array.
            tags.Add(tag);

            Response resp = Response.Unknown;

            // Worked case: three failed attempts, each after up to four posts inside XmlRpc, add 3
            // to successivefails and return Failed. Two such calls leave the counter at 6, the
            // third raises it to 9, and the fourth Submit then returns Unreachable and resets it
            // to 0.
            for (int retry = 0; retry < NB_RETRIES; retry++)
            {
                XmlDocument xmlDoc;
                try
                {                    
                    xmlDoc = XmlRpc(getSubmissionXML(track, tags, challenge,submittype));
                }
                catch
                {
                    resp = Response.Failed;
                    successivefails++;
                    continue;
                }

                // Success needs the first string value of the first param to be OK; a fault reply
                // or any other text counts as a failed attempt and is retried.
                if (xmlDoc.SelectNodes("/methodResponse/params/param/value/string").Count > 0
                    && xmlDoc.SelectNodes("/methodResponse/params/param/value/string")[0].InnerText.Equals("OK"))
                {
                    resp = Response.Submitted;
                    successivefails = 0;
                    break;
                }
                resp = Response.Failed;
                successivefails++;
            }
            return resp;
        }

        /// <summary>
        /// Builds the five-parameter body shared by love, ban and playlist calls: user name,
        /// challenge, auth token, artist and title. XMLEncode throws on null, so a null user name,
        /// artist or title surfaces in the callers as Failed.
        /// </summary>
        private string CreateSubmissionXML(ASTrack track, string challenge, string methodName) 
        {
            string retval = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
            retval += "<methodCall>";
            retval += "<methodName>" + methodName + "</methodName>";

            retval += "<params>";

            retval += "<param><value><string>" + Web.XMLEncode(userName) + "</string></value></param>";
            retval += "<param><value><string>" + challenge + "</string></value></param>";
            // Example: with challenge 14500000, the token is the MD5 hex of the 32-character
            // password hash followed directly by those eight digits.
            retval += "<param><value><string>" + Web.MD5Hash(password + challenge) + "</string></value></param>";
            retval += "<param><value><string>" + Web.XMLEncode(track.Artist) + "</string></value></param>";
            retval += "<param><value><string>" + Web.XMLEncode(track.Title) +    "</string></value></param>";
            retval += "</params>";
            retval += "</methodCall>";

            return retval;      
        }

        /// <summary>
        /// Posts the body and parses the reply as XML, retrying on any exception. The retry
        /// variable goes from 0 to 3, so at most four posts are made before an ASException carrying
        /// the body is thrown.
        /// </summary>
        private XmlDocument XmlRpc(string submitString)
        {
            XmlDocument retDocument;

            byte[] pageBytes;
            int retry = 0;
            while (true)
            {
                // A new request and document are made on every pass because an HttpWebRequest can
                // only be sent once.
                retDocument = new XmlDocument();
                HttpWebRequest xmlRequest = (HttpWebRequest)WebRequest.Create("http://ws.audioscrobbler.com/1.0/rw/xmlrpc.php");

                xmlRequest.Method = "POST";
                xmlRequest.ContentType = "text/xml";
                xmlRequest.KeepAlive = true;
                xmlRequest.UserAgent = "tagbar";
                xmlRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, "en, en");

                try
                {
                    HttpWebResponse xmlResponse;

                    UTF8Encoding encoding = new UTF8Encoding();
                    pageBytes = encoding.GetBytes(submitString);

                    // ContentLength must be set before GetRequestStream is called, and it counts
                    // UTF-8 bytes, not characters.
                    xmlRequest.ContentLength = pageBytes.Length;

                    using (Stream streamOut = xmlRequest.GetRequestStream())
                    {
                        streamOut.Write(pageBytes, 0, pageBytes.Length);
                    }
                    string xmlResponseStr;
                    using (xmlResponse = (HttpWebResponse)xmlRequest.GetResponse())
                    {
                        StreamReader responseStreamReader = new StreamReader(xmlResponse.GetResponseStream(), Encoding.UTF8);
                        xmlResponseStr = responseStreamReader.ReadToEnd();
                        responseStreamReader.Close();
                    }
                    // A malformed or non-XML reply throws XmlException here and is retried like a
                    // network error.
                    retDocument.LoadXml(xmlResponseStr);
                }
                catch (XmlException )
                {
                    if (retry < this.NB_RETRIES)
                        retry++;
                    else
                        throw new ASException("Couldn't read XML file received by last.fm for xmlrpc: " + submitString + ". " + (NB_RETRIES - retry) + " retries left");
                    continue;
                }
                catch (WebException e)
                {
                    if (retry < this.NB_RETRIES)
                        retry++;
                    else
                        throw new ASException("Didn't get an answer from last.fm or tag doesn't exist for xmlrpc: " + submitString, e);
                    continue;
                }
                catch (Exception e)
                {
                    if (retry < this.NB_RETRIES)
                        retry++;
                    else
                        throw new ASException("An Exception has been thrown while trying to read  xmlrpc: " + submitString, e);
                    continue;

                }
                break;
            }

            return retDocument;
        }


		/// <summary>
        /// Submit love, ban, add to playlist or track
		/// </summary>
		/// <param name="track">Track information</param>
        /// <param name="submittype">The Submit Type</param>
		/// <returns>
		/// Possible results:
		///  Submitted    - successfully submitted
		///  Failed       - couldn't submit
		///  Unreachable  - too many successive failures
		/// </returns>
        public Response Submit(ASTrack track, SubmitType submittype)
        {
            // Throws unless credentials came from the constructor or a handshake returned Ok.
            if (!this.initialized)
                throw new UninitializedException();
            if ( (submittype == SubmitType.Love)
                || (submittype == SubmitType.Ban)
                || (submittype == SubmitType.AddToPlaylist)
                || (submittype == SubmitType.Track))
            {
                // An empty tag is passed, so for Track it ends up as one empty entry in the tag
                // array.
                return this.Submit(track, "", submittype);
            }
            else 
            {
                throw new System.UnauthorizedAccessException("The Submit method with 2 parameters can only be called for Love, Ban, AddToPlaylist and Tracks");
            }
 
        }

        /// <summary>
        /// Unlike the two-argument overload, this one does not check initialized, and it returns a
        /// value instead of throwing: every exception becomes Failed.
        /// </summary>
        public Response Submit(ASTrack track, string tag, SubmitType submittype)
        {
            // After more than six counted failures, the call is skipped, the counter is reset and
            // Unreachable is returned, so the next call tries again.
            if (this.successivefails > 6)
            {
                successivefails = 0;
                return Response.Unreachable;
            }

            // NextDouble lies in [0, 1), so the challenge runs from 10000000 to 18999999 and
            // always has eight digits; a draw of 0.5 gives 14500000.
            int challengeAsInt = (int)(1E+7 + random.NextDouble() * 9E+6);
            string challenge = challengeAsInt.ToString();
            try
            {
                switch (submittype)
                {
                    case SubmitType.Love:
                        return this.LoveTrack(track, challenge);
                    case SubmitType.Ban:
                        return this.BanTrack(track, challenge);
                    case SubmitType.AddToPlaylist:
                        return this.AddTrackToPlaylist(track, challenge);
                    default:
                        return SubmitArtistAlbumTrack(track, tag, submittype, challenge);
                }
            }
            catch (Exception )
            {
                return Response.Failed;
            }
        }

		/// <summary>
		/// Login on AudioScrobbler
		/// </summary>
		/// <param name="userName">User to identify</param>
		/// <param name="pwdMd5">User password MD5 Hash</param>
        public HandshakeResponse SetUser(String userName, String pwdMd5)
		{
			// The new credentials are kept even if the handshake fails. Clearing initialized first
			// means a failed handshake leaves the two-argument Submit refusing to run.
			this.userName = userName;
			this.password = pwdMd5;
            this.initialized = false;
            return this.handshake();
		}

        /// <summary>
        /// Builds a tagArtist, tagAlbum or tagTrack call with these params: user name, challenge,
        /// auth token and artist. Then comes the album for Album, nothing for Artist, or the title
        /// otherwise. Last come the tags as an array and the mode string append.
        /// </summary>
        private string getSubmissionXML(ASTrack track, List<String> tags, string challenge, SubmitType submittype)
        {
            string retval = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
          "<methodCall><methodName>";


            switch (submittype)
            {
                case SubmitType.Artist: retval += "tagArtist"; break;
                case SubmitType.Album: retval += "tagAlbum"; break;
                case SubmitType.Track: retval += "tagTrack"; break;
            }

            retval += "</methodName><params>" +
            "<param><value><string>" + Web.XMLEncode(this.userName ?? "") + "</string></value></param>" +
            "<param><value><string>" + challenge + "</string></value></param>" +
            "<param><value><string>" + Web.MD5Hash(password + challenge) + "</string></value></param>" +
            "<param><value><string>" + Web.XMLEncode(track.Artist) + "</string></value></param>";

            switch (submittype)
            {
                case SubmitType.Album: retval += "<param><value><string>" + Web.XMLEncode(track.Album) + "</string></value></param>"; break;
                case SubmitType.Artist: break;
                default: retval += "<param><value><string>" + Web.XMLEncode(track.Title) + "</string></value></param>"; break;
            }
            retval += "<param><value><array><data>";

            foreach (String tag in tags)
            {
                retval += "<value><string>" + Web.XMLEncode(tag ?? "") + "</string></value>";
            }

            retval += "</data></array></value></param>";
            retval += "<param><value><string>append</string></value></param></params></methodCall>";

            return retval;
        }
        #endregion

    }
}

/*
 * Exposes the library to COM clients through IBradevexASLib. The track methods do nothing while no
 * user name is stored. Otherwise each builds a fresh ASSubmitter, handshakes with the stored
 * password hashed by Web.MD5Hash, and submits once, discarding both results. Credentials must be
 * set through SetUserData or the properties before any of them. Two further methods post a status
 * update and report a local address.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Web;

using System.Runtime.InteropServices;
using AudioScrobbler;
using Helper;

namespace RenbeZo
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients see only the IBradevexASLib members; late-bound
    /// callers can create the object by its ProgId.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ProgId("Bradevex.ASLib")]
    [Guid("852DF5D1-61F2-4c5b-8C1D-1CAEFB5100BE")]
    public class BradevexASLib : IBradevexASLib
    {
        private string userName;
        /// <summary>
        /// Kept as given and hashed anew on each call; once a user name is set, a null password
        /// makes Web.MD5Hash throw.
        /// </summary>
        private string password;

        public string UserName
        {
            set
            {
                this.userName = value;
            }
            get
            {
                return this.userName;
            }
        }

        public string Password
        {
            set
            {
                this.password = value;
            }

            get
            {
                return this.password;
            }

        }

        //This function should be called  when a track is loved.
        public void LoveTrack(string artist, string title)
        {
            if (!string.IsNullOrEmpty(userName))
            {
                ASSubmitter submitter = new ASSubmitter();
                // The handshake result is ignored; if it is not Ok, the two-argument Submit below
                // throws UninitializedException, which reaches the COM caller.
                submitter.SetUser(userName, Web.MD5Hash(password));

                // The album is left empty because love, ban and playlist bodies send only artist
                // and title.
                ASTrack track = new ASTrack(artist, string.Empty, title);
                submitter.Submit(track, SubmitType.Love);
            }
        }
        public void BanTrack(string artist, string title)
        {
            if (!string.IsNullOrEmpty(userName))
            {
                ASSubmitter submitter = new ASSubmitter();
                submitter.SetUser(userName, Web.MD5Hash(password));
                ASTrack track = new ASTrack(artist, string.Empty, title);
                submitter.Submit(track, SubmitType.Ban);
            }
        }


        public void TagTrack(string artist, string title, string tag)
        {
            if (!string.IsNullOrEmpty(userName))
            {
                ASSubmitter submitter = new ASSubmitter();
                submitter.SetUser(userName, Web.MD5Hash(password));
                ASTrack track = new ASTrack(artist, string.Empty, title);
                // The tag overload skips the initialization check, so the request is posted even
                // when the handshake failed, and its outcome is dropped.
                submitter.Submit(track, tag, SubmitType.Track);
            }
        }

        /// <summary>
        /// The title is stored in the track, but an Artist submission sends only the artist and the
        /// tag.
        /// </summary>
        public void TagArtist(string artist, string title, string tag)
        {
            if (!string.IsNullOrEmpty(userName))
            {
                ASSubmitter submitter = new ASSubmitter();
                submitter.SetUser(userName, Web.MD5Hash(password));
                ASTrack track = new ASTrack(artist, string.Empty, title);
                submitter.Submit(track, tag, SubmitType.Artist);
            }
        }

        /// <summary>
        /// Only stores the values; no handshake happens until a track method runs.
        /// </summary>
        public void SetUserData(string userName, string password)
        {
            this.userName = userName;
            this.password = password;
        }


         public void AddToLastFMPlaylist(string artist, string title)
         {
             if (!string.IsNullOrEmpty(userName))
             {
                 ASSubmitter submitter = new ASSubmitter();
                 submitter.SetUser(userName, Web.MD5Hash(password));

                 ASTrack track = new ASTrack(artist, string.Empty, title);
                 submitter.Submit(track, SubmitType.AddToPlaylist);
             }
         }
        



        /// <summary>
        /// Update the status on Twitter
        /// </summary>
        /// <param name="username">The Twitter username</param>
        /// <param name="password">The twitter password</param>
        /// <param name="tweet">THe new status</param>
        public void UpdateTwitter(string username, string password, string tweet)
        {
            // Every failure is swallowed, so the caller cannot tell whether the status was posted.
            // The credentials go in a Basic authorization header built from user:password.
            try
            {

                // Get the base-64-encoded credentials
                string credentials = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));

                // tweet text to it via an update
                tweet = HttpUtility.UrlEncode(tweet);

                // The data we're going to send
                byte[] data = Encoding.ASCII.GetBytes("status=" + tweet);

                // Create the web request
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://twitter.com/statuses/update.xml");
                request.Method = "POST";
                request.ServicePoint.Expect100Continue = false;

                // Add the authorization header
                request.Headers.Add("Authorization", "Basic " + credentials);

                // Specify application/x-www-form-urlencoded
                request.ContentType = "application/x-www-form-urlencoded";

                // Set content length
                request.ContentLength = data.Length;

                // Get the request stream
                using (Stream stream = request.GetRequestStream())
                {
                    // Post data to twitter
                    stream.Write(data, 0, data.Length);

                    // Close the request stream
                    stream.Close();
                }

                // Read the answer, so that the update completes and its connection is released
                request.GetResponse().Close();

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Returns the first address the resolver lists for the local host name, which may be IPv4
        /// or IPv6 depending on resolver order, or an empty string when the list is empty.
        /// </summary>
        public string getMachineIP()
        {
            string hostName = System.Net.Dns.GetHostName();
            System.Net.IPHostEntry hostEntry = System.Net.Dns.GetHostByName(hostName);
            System.Net.IPAddress[] addresses = hostEntry.AddressList;
            if (addresses.Length > 0)
            {
                return addresses[0].ToString();
            }
            return string.Empty;

        }



    }
}

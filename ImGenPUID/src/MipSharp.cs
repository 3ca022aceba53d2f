/*
 * Computes an audio fingerprint of a 16-bit PCM WAV file through the native libofa library and
 * looks up its PUID with an HTTP POST. GetFingerprint checks that the file exists, then
 * GetFingerprintFromWav has ReadWaveFile parse the header, read at most 135 seconds of samples and
 * call the native print function. It wraps the print and duration, with the caller's MetaData, in
 * a MipRequest. FetchPuid serializes that request with GetRequestString, posts it, and takes the
 * id out of the XML reply.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Runtime.InteropServices;
using System.Web;

namespace ImGenPUID
{

	internal class PUIDExtractor
	{
		// Fields
		private const string USER_AGENT_NAME = "";
		/// <summary>
		/// Sent as the cid form field in each request built by GetFingerprintFromWav;
		/// CLIENT_VERSION goes out as cvr.
		/// </summary>
		private const string CLIENT_ID = "YOUR_MUSICDNS_CLIENT_ID";
		private const string CLIENT_VERSION = "0.0.1";
		private const int bufferSize = 0x4e20;
		private bool bassInitOK;

		// Methods
		[DllImport("libofa.dll", EntryPoint="ofa_get_version", CallingConvention=CallingConvention.Cdecl)]
		public static extern void OfaGetVersion(IntPtr major, IntPtr minor, IntPtr rev);
		/// <summary>
		/// ReadWaveFile passes the raw sample bytes, byte order 0, a count of 16-bit samples and a
		/// 1/0 stereo flag, and reads the returned pointer as an ANSI string.
		/// </summary>
		[DllImport("libofa.dll", EntryPoint="ofa_create_print", CharSet=CharSet.Ansi, ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
		public static extern IntPtr OfaCreatePrint(byte[] data, int byteOrder, int size, int sRate, int stereo);
		private void Debug(string text)
		{
            Console.WriteLine(text);
		}

		/// <summary>
		/// Accepts only 16-bit mono or stereo PCM, and outputs the native print plus the full data
		/// length in milliseconds.
		/// </summary>
		private void ReadWaveFile(string filename, out string fingerprint, out long duration)
		{
            using (FileStream stream = File.Open(filename, FileMode.Open, FileAccess.Read))
            {
                if (stream.Seek(0, SeekOrigin.Begin) != 0)
                {
                    throw new Exception("");
                }

                byte[] buffer = new byte[36];
                // 36 bytes cover the file header and the fixed part of the format chunk, ending
                // with bits per sample at offsets 34-35.
                if (stream.Read(buffer, 0, 36) < 36)
                {
                    throw new Exception("Not a wav file");
                }

                // The four-byte tags at offsets 0, 8 and 12 must match exactly; the 32-bit size at
                // offsets 4-7 is not checked.
                if (((buffer[0] != 0x52) || (buffer[1] != 0x49)) || ((buffer[2] != 70) || (buffer[3] != 70)))
                {
                    throw new Exception("Not a wav file");
                }

                if (((buffer[8] != 0x57) || (buffer[9] != 0x41)) || ((buffer[10] != 0x56) || (buffer[11] != 0x45)))
                {
                    throw new Exception("Not a wav file");
                }

                if (((buffer[12] != 0x66) || (buffer[13] != 0x6d)) || ((buffer[14] != 0x74) || (buffer[15] != 0x20)))
                {
                    throw new Exception("Not a wav file");
                }

                // Format chunk size is read little-endian from offset 16, minus the 16 bytes
                // parsed here; a size of 16 gives 0, a size of 18 gives 2 extra bytes to skip.
                long fmtExtraSize = (((buffer[0x10] + (buffer[0x11] << 8)) + (buffer[0x12] << 0x10)) + (buffer[0x13] << 0x18)) - 0x10;
                int audioFormat = buffer[20] + (buffer[0x15] << 8);
                if (audioFormat != 1)
                {
                    throw new Exception("Only compressed wav files are not supported");
                }

                int channels = buffer[0x16] + (buffer[0x17] << 8);
                if ((channels < 1) || (channels > 2))
                {
                    throw new Exception("Only mono or stereo PCM is supported");
                }

                // Offsets 28-33 are skipped; the sample rate is a 32-bit little-endian value at
                // offset 24.
                int sampleRate = ((buffer[0x18] + (buffer[0x19] << 8)) + (buffer[0x1a] << 0x10)) + (buffer[0x1b] << 0x18);
                int bitsPerSample = buffer[0x22] + (buffer[0x23] << 8);
                if (bitsPerSample != 16)
                {
                    throw new Exception("Only sample rate of 16 bits is supported");
                }

                // Jumps past the format chunk, 36 plus any extra format bytes, so the next read is
                // the following chunk header.
                stream.Seek(36 + fmtExtraSize, SeekOrigin.Begin);

                byte[] chunkHeader = new byte[8];
                if (stream.Read(chunkHeader, 0, 8) != 8)
                {
                    throw new Exception("");
                }

                // A chunk with this tag is skipped by taking it as 12 bytes long, an 8-byte header
                // plus a 4-byte body, and the next header is read in its place.
                if ((chunkHeader[0] == 0x66) && (chunkHeader[1] == 0x61) && ((chunkHeader[2] == 0x63) && (chunkHeader[3] == 0x74)))
                {
                    stream.Seek(36 + fmtExtraSize + 12, SeekOrigin.Begin);
                    if (stream.Read(chunkHeader, 0, 8) != 8)
                    {
                        throw new Exception("File is corrupt");
                    }
                }

                // Whichever header was read last must carry this tag, or no samples are read.
                if (((chunkHeader[0] != 100) || (chunkHeader[1] != 0x61)) || ((chunkHeader[2] != 0x74) || (chunkHeader[3] != 0x61)))
                {
                    throw new Exception("No data block found");
                }

                int dataSize = (((chunkHeader[4] + (chunkHeader[5] << 8)) + (chunkHeader[6] << 0x10)) + (chunkHeader[7] << 0x18));
                // Bytes, divided by bytes per sample, then by samples per millisecond, then halved
                // for stereo: 1,920,000 bytes at 48000 Hz stereo give 960000 / 48 = 20000, then
                // 10000 ms. It uses the full chunk size, before the cap below.
                long durationMs = ((dataSize / (bitsPerSample / 8)) / (sampleRate / 1000));
                if (channels == 2)
                {
                    durationMs /= 2L;
                }

                // Caps the bytes read at 135 seconds of 16-bit audio: at 44100 Hz stereo that is
                // 135 * 44100 * 2 * 2 = 23,814,000 bytes.
                int seconds = 135;
                int count = ((seconds * sampleRate) * 2) * channels;
                if (dataSize > count)
                {
                    dataSize = count;
                }

                byte[] data = new byte[dataSize];
                // A short read, from a truncated file or a stream returning fewer bytes, is
                // treated as corruption.
                if (stream.Read(data, 0, dataSize) != dataSize)
                {
                    throw new Exception("File is corrupt");
                }
                // The size passed is in 16-bit samples (bytes >> 1), counted across all
                // channels. The stereo flag is 1 only for two channels.
                // The print stays in libofa's own buffer: it is copied, never freed here.
                fingerprint = Marshal.PtrToStringAnsi(PUIDExtractor.OfaCreatePrint(data, 0, dataSize >> 1, sampleRate, (channels == 2) ? 1 : 0));
                duration = durationMs;
            }
		}

		/// <summary>
		/// Combines the print and duration with the caller's metadata; BitRate is fixed at 0,
		/// Format at "wav" and ReturnMetaData at true.
		/// </summary>
		private MipRequest GetFingerprintFromWav(string filename, MetaData metaData)
		{

            string fingerprint;
            long duration;
            ReadWaveFile(filename, out fingerprint, out duration);

            // PtrToStringAnsi gives null for a null pointer, so this catches a native call that
            // produced no print.
            if (fingerprint == null)
			{
				throw new Exception("Unable to generate fingerprint");
			}
			// Fields of a fresh MetaData stay null, or 0 for Track, and go out as empty values.
			MipRequest request = new MipRequest
			{
				Album = metaData.Album,
				Artist = metaData.Artist,
				BitRate = 0,
				ClientId = CLIENT_ID,
				ClientVersion = CLIENT_VERSION,
				Duration = duration,
				Fingerprint = fingerprint,
				Format = "wav",
				Genre = metaData.Genre,
				ReturnMetaData = true,
				Title = metaData.Title,
				Track = metaData.Track,
				Year = metaData.Year
			};
			return request;
		}

		public string GetDllVersion()
		{
			// Each 4-byte unmanaged block receives one int from the native call; they are read
			// back as "major.minor.rev" and then freed.
			IntPtr major = Marshal.AllocHGlobal(4);
			IntPtr minor = Marshal.AllocHGlobal(4);
			IntPtr rev = Marshal.AllocHGlobal(4);
			OfaGetVersion(major, minor, rev);
			string version = Marshal.ReadInt32(major) + "." + Marshal.ReadInt32(minor) + "." + Marshal.ReadInt32(rev);
			Marshal.FreeHGlobal(major);
			Marshal.FreeHGlobal(minor);
			Marshal.FreeHGlobal(rev);
			return version;
		}

		/// <summary>
		/// Posts the request as a form body and returns the id attribute of the first puid element
		/// under track and puid-list in the XML reply.
		/// </summary>
		public string FetchPuid(MipRequest req)
		{
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://ofa.musicdns.org/ofa/1/track");
            request.KeepAlive = false;
            request.Accept = "*/*";
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.UserAgent = "";
            // The body is ASCII: its values are URL-encoded.
            ASCIIEncoding encoding = new ASCIIEncoding();
            // ContentLength has to be set to the byte count before the body stream is opened and
            // written.
            byte[] bytes = encoding.GetBytes(req.GetRequestString());
            request.ContentLength = bytes.Length;
            Stream requestStream = request.GetRequestStream();
            requestStream.Write(bytes, 0, bytes.Length);
            requestStream.Close();
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception(response.StatusDescription);
            }
            Stream responseStream = response.GetResponseStream();

            string reply = new StreamReader(responseStream).ReadToEnd();
            // An empty body closes the response here, because the finally below covers only
            // parsing.
            if (reply == "")
            {
                response.Close();
                throw new Exception("Empty result");
            }
            XmlDocument document = new XmlDocument();
            // Without a resolver, DTDs or external entities named in the reply are not fetched.
            document.XmlResolver = null;
            try
            {
                document.LoadXml(reply);
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(document.NameTable);
                // Reply elements live in this namespace, so the XPath needs the ns prefix;
                // unprefixed names would match nothing.
                nsmgr.AddNamespace("ns", "http://musicbrainz.org/ns/mmd-1.0#");
                XmlNode node = document.DocumentElement.SelectSingleNode("./ns:track/ns:puid-list/ns:puid", nsmgr);
                // A reply without the element or its id attribute throws, and the finally still
                // closes the response.
                if ((node == null) || (node.Attributes["id"] == null))
                {
                    throw new Exception("Unexpected format of MusicIp result");
                }
                return node.Attributes["id"].Value;
            }
            finally
            {
                response.Close();
            }
		}

		/// <summary>
		/// Checks the file exists, delegates to GetFingerprintFromWav, and rewraps any exception so
		/// its message names the file and keeps the original as InnerException.
		/// </summary>
		public MipRequest GetFingerprint(string filename, MetaData metaData)
		{
			try
			{
                FileInfo info = new FileInfo(filename);
                if (!info.Exists)
                {
                    throw new Exception("file " + filename + " doesn't exist");
                }
                return this.GetFingerprintFromWav(filename, metaData);
			}
			catch (Exception exception)
			{
				throw new Exception("Puid of file " + filename + " could not be fetched (" + exception.Message + ")", exception);
			}
		}
	}


	/// <summary>
	/// Flat holder of the form fields FetchPuid posts; GetRequestString serializes it.
	/// </summary>
	public class MipRequest
	{
		// Fields
		private string clientId;
		private string clientVersion;
		private string fingerprint;
		private bool returnMetaData;
		private int bitRate;
		private string format;
		private long duration;
		private string artist;
		private string title;
		private string album;
		private int track;
		private string genre;
		private string year;
		private string encoding;

		// Properties
		public string ClientId
		{
			get
			{
				return this.clientId;
			}
			set
			{
				this.clientId = value;
			}
		}

		public string ClientVersion
		{
			get
			{
				return this.clientVersion;
			}
			set
			{
				this.clientVersion = value;
			}
		}

		public string Fingerprint
		{
			get
			{
				return this.fingerprint;
			}
			set
			{
				this.fingerprint = value;
			}
		}

		public bool ReturnMetaData
		{
			get
			{
				return this.returnMetaData;
			}
			set
			{
				this.returnMetaData = value;
			}
		}

		public int BitRate
		{
			get
			{
				return this.bitRate;
			}
			set
			{
				this.bitRate = value;
			}
		}

		public string Format
		{
			get
			{
				return this.format;
			}
			set
			{
				this.format = value;
			}
		}

		public long Duration
		{
			get
			{
				return this.duration;
			}
			set
			{
				this.duration = value;
			}
		}

		public string Artist
		{
			get
			{
				return this.artist;
			}
			set
			{
				this.artist = value;
			}
		}

		public string Title
		{
			get
			{
				return this.title;
			}
			set
			{
				this.title = value;
			}
		}

		public string Album
		{
			get
			{
				return this.album;
			}
			set
			{
				this.album = value;
			}
		}

		public int Track
		{
			get
			{
				return this.track;
			}
			set
			{
				this.track = value;
			}
		}

		public string Genre
		{
			get
			{
				return this.genre;
			}
			set
			{
				this.genre = value;
			}
		}

		public string Year
		{
			get
			{
				return this.year;
			}
			set
			{
				this.year = value;
			}
		}

		public string Encoding
		{
			get
			{
				return this.encoding;
			}
			set
			{
				this.encoding = value;
			}
		}

		// Methods
		public string GetRequestString()
		{
			// Values are URL-encoded, so a fingerprint's '+' or metadata's '&' and '=' reach the
			// service as they are. The enc field is always sent empty and the Encoding property is
			// not used.
			string template = "cid={0}&cvr={1}&fpt={2}&rmd={3}&brt={4}&fmt={5}&dur={6}&art={7}&ttl={8}&alb={9}&tnm={10}&gnr={11}&yrr={12}&enc=&\r\n";
			// Slot order must match the {n} indices in the template; numbers go in unencoded, and
			// the null that UrlEncode returns for a null field formats as empty.
			object[] args = new object[13];
			args[0] = HttpUtility.UrlEncode(this.clientId);
			args[1] = HttpUtility.UrlEncode(this.clientVersion);
			args[2] = HttpUtility.UrlEncode(this.fingerprint);
			// rmd goes out as 1 or 0, not as True or False.
			args[3] = this.returnMetaData ? "1" : "0";
			args[4] = this.bitRate;
			args[5] = HttpUtility.UrlEncode(this.format);
			args[6] = this.duration;
			args[7] = HttpUtility.UrlEncode(this.artist);
			args[8] = HttpUtility.UrlEncode(this.title);
			args[9] = HttpUtility.UrlEncode(this.album);
			args[10] = this.track;
			args[11] = HttpUtility.UrlEncode(this.genre);
			args[12] = HttpUtility.UrlEncode(this.year);
			// With empty metadata the body ends "...&art=&ttl=&alb=&tnm=0&gnr=&yrr=&enc=&"
			// followed by CR LF.
			return string.Format(template, args);
		}
	}

	/// <summary>
	/// Tag values that GetFingerprintFromWav copies into a MipRequest; IMGenPUID passes a fresh
	/// instance, so strings stay null and Track 0.
	/// </summary>
	public class MetaData
	{
		// Fields
		private string title;
		private string artist;
		private string album;
		private string genre;
		private int track;
		private string year;

		// Properties
		public string Title
		{
			get
			{
				return this.title;
			}
			set
			{
				this.title = value;
			}
		}

		public string Artist
		{
			get
			{
				return this.artist;
			}
			set
			{
				this.artist = value;
			}
		}

		public string Album
		{
			get
			{
				return this.album;
			}
			set
			{
				this.album = value;
			}
		}

		public string Genre
		{
			get
			{
				return this.genre;
			}
			set
			{
				this.genre = value;
			}
		}

		public int Track
		{
			get
			{
				return this.track;
			}
			set
			{
				this.track = value;
			}
		}

		public string Year
		{
			get
			{
				return this.year;
			}
			set
			{
				this.year = value;
			}
		}
	}

}

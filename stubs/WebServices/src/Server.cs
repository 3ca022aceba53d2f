// STAND-IN: stubs/WebServices is not part of the product. It stands in for the web services that
// the plugins, the scrobbler and the fingerprint lookup call, which can't be reached from here.
// The code keeps its URLs and reaches this server as its HTTP proxy; the server answers by the
// request's host and path, computing each answer from the request and from catalogue.xml.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace WebServices
{
    /// <summary>
    /// One HTTP request as a proxy receives it: the absolute URL, its query, headers and body.
    /// </summary>
    public class Request
    {
        public string Method;
        public Uri Url;
        public NameValueCollection Query;
        public NameValueCollection Headers = new NameValueCollection();
        public byte[] Body = new byte[0];

        /// <summary>
        /// A query argument, or "" when the request has none of that name.
        /// </summary>
        public string Arg(string name)
        {
            return Query[name] ?? string.Empty;
        }
    }

    public class Response
    {
        public int Status = 200;
        public string ContentType = "text/plain; charset=utf-8";
        public byte[] Body = new byte[0];
        public NameValueCollection Headers = new NameValueCollection();

        public static Response Text(int status, string contentType, string text)
        {
            Response response = new Response();
            response.Status = status;
            response.ContentType = contentType + "; charset=utf-8";
            response.Body = new UTF8Encoding(false).GetBytes(text);
            return response;
        }

        public static Response Xml(XElement root)
        {
            return Text(200, "text/xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + root.ToString());
        }
    }

    public delegate Response Handler(Request request);

    /// <summary>
    /// The HTTP server: it listens on a loopback port and hands each request to the service that
    /// answers for its host.
    /// </summary>
    public class Server
    {
        private readonly TcpListener listener;
        private readonly Dictionary<string, List<Handler>> services = new Dictionary<string, List<Handler>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> records = new List<string>();
        public readonly Catalogue Catalogue;

        public Server(Catalogue catalogue, int port)
        {
            Catalogue = catalogue;
            new Images(this);
            new Yahoo(this);
            new Google(this);
            new MusicBrainz(this);
            new LastFm(this);
            new Discogs(this);
            new MusicDns(this);
            new Scrobbler(this);
            new Twitter(this);
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>
        /// Starts a server on the port (0: a free one) with the catalogue beside the program.
        /// </summary>
        public static Server Start(int port)
        {
            string catalogue = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalogue.xml");
            Server server = new Server(Catalogue.Load(catalogue), port);
            server.listener.Start();
            Thread thread = new Thread(server.AcceptLoop);
            thread.IsBackground = true;
            thread.Start();
            return server;
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Adds a handler for the host; a host's handlers are asked in turn until one answers.
        /// </summary>
        public void Register(string host, Handler handler)
        {
            if (!services.ContainsKey(host))
                services[host] = new List<Handler>();
            services[host].Add(handler);
        }

        /// <summary>
        /// Notes what a request did (a love, a tag, a status...), and prints it.
        /// </summary>
        public void Record(string line)
        {
            lock (records)
                records.Add(line);
            Console.WriteLine(line);
        }

        /// <summary>
        /// What the requests did, in order.
        /// </summary>
        public string[] Records
        {
            get
            {
                lock (records)
                    return records.ToArray();
            }
        }

        /// <summary>
        /// The handler that answers before the hosts are looked at (the images).
        /// </summary>
        public Handler First;

        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: WebServices.exe PORT");
                return 2;
            }
            Server server = Start(int.Parse(args[0]));
            Console.WriteLine("web services stand-in: proxy at http://127.0.0.1:{0}", server.Port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(Serve, client);
            }
        }

        private void Serve(object state)
        {
            using (TcpClient client = (TcpClient)state)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    Request request = ReadRequest(stream);
                    Response response;
                    try
                    {
                        response = Dispatch(request);
                    }
                    catch (Exception ex)
                    {
                        response = Response.Text(500, "text/plain", ex.ToString());
                    }
                    if ((request.Headers["Accept-Encoding"] ?? "").Contains("gzip"))
                        Compress(response);
                    WriteResponse(stream, response);
                }
                catch (IOException)
                {
                }
            }
        }

        private Response Dispatch(Request request)
        {
            Response response = First != null ? First(request) : null;
            List<Handler> handlers;
            if (services.TryGetValue(request.Url.Host, out handlers))
                foreach (Handler handler in handlers)
                    if (response == null)
                        response = handler(request);
            return response ?? Response.Text(404, "text/plain", "Not found: " + request.Url);
        }

        private static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != -1 && b != '\n')
                if (b != '\r')
                    line.Append((char)b);
            if (b == -1 && line.Length == 0)
                throw new IOException("connection closed");
            return line.ToString();
        }

        private static Request ReadRequest(NetworkStream stream)
        {
            Request request = new Request();
            string[] first = ReadLine(stream).Split(' ');
            request.Method = first[0];
            string line;
            while ((line = ReadLine(stream)).Length > 0)
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    request.Headers.Add(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
            }
            // A proxy gets the absolute URL; a plain request gets the path and the Host header.
            request.Url = first[1].StartsWith("http", StringComparison.OrdinalIgnoreCase)
                ? new Uri(first[1])
                : new Uri("http://" + request.Headers["Host"] + first[1]);
            request.Query = HttpUtility.ParseQueryString(request.Url.Query);

            if (string.Equals(request.Headers["Expect"], "100-continue", StringComparison.OrdinalIgnoreCase))
            {
                byte[] goOn = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                stream.Write(goOn, 0, goOn.Length);
            }
            int length;
            if (int.TryParse(request.Headers["Content-Length"], out length) && length > 0)
            {
                request.Body = new byte[length];
                int read = 0;
                while (read < length)
                {
                    int n = stream.Read(request.Body, read, length - read);
                    if (n <= 0)
                        throw new IOException("body cut short");
                    read += n;
                }
            }
            return request;
        }

        /// <summary>
        /// The body compressed with gzip, for a request that asks for it.
        /// </summary>
        private static void Compress(Response response)
        {
            using (MemoryStream packed = new MemoryStream())
            {
                using (GZipStream gzip = new GZipStream(packed, CompressionMode.Compress))
                    gzip.Write(response.Body, 0, response.Body.Length);
                response.Body = packed.ToArray();
            }
            response.Headers["Content-Encoding"] = "gzip";
        }

        private static void WriteResponse(Stream stream, Response response)
        {
            StringBuilder head = new StringBuilder();
            head.AppendFormat("HTTP/1.1 {0} {1}\r\n", response.Status, ((HttpStatusCode)response.Status).ToString());
            head.AppendFormat("Content-Type: {0}\r\n", response.ContentType);
            head.AppendFormat("Content-Length: {0}\r\n", response.Body.Length);
            foreach (string name in response.Headers)
                head.AppendFormat("{0}: {1}\r\n", name, response.Headers[name]);
            head.Append("Connection: close\r\n\r\n");
            byte[] bytes = Encoding.ASCII.GetBytes(head.ToString());
            stream.Write(bytes, 0, bytes.Length);
            stream.Write(response.Body, 0, response.Body.Length);
            stream.Flush();
        }
    }
}

// Stand-in for the game's web servers (more-apps catalogue and images, for-parents data, referrer
// tracking, geo-IP): one small HTTP server on 127.0.0.1. It answers every URL, GET or POST, with the
// file a test wrote for that URL (404 when there is none) and records every request with its posted
// form. Start() makes it the process's default web proxy, so the game's unchanged URLs reach it and no
// request leaves the machine; an https URL comes as CONNECT, answered with TLS under the stand-in's own
// certificate, which the WWW stand-in trusts. A URL marked Slow is answered late, once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class ServerStandIn
{
    public class Request
    {
        public string method;
        public string url;
        public Dictionary<string, string> form = new Dictionary<string, string>();
    }

    static TcpListener listener;
    static readonly List<Request> requests = new List<Request>();
    static readonly HashSet<string> slow = new HashSet<string>();
    /// <summary>The certificate the https answers are made under, self-signed at Start.</summary>
    public static X509Certificate2 certificate { get; private set; }
    /// <summary>The folder of the files served, one folder per host.</summary>
    public static readonly string root = Path.Combine(Path.GetTempPath(), "server-standin-" + Environment.ProcessId);

    /// <summary>Starts the server once and points the default web proxy at it.</summary>
    public static void Start()
    {
        if (listener != null) return;
        listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        using (var key = RSA.Create(2048))
            certificate = new CertificateRequest("CN=ServerStandIn", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        var proxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        HttpClient.DefaultProxy = proxy;
        WebRequest.DefaultWebProxy = proxy;
        Task.Run(async () =>
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(client));
            }
        });
    }

    /// <summary>Removes every file served and every request recorded.</summary>
    public static void Clear()
    {
        if (Directory.Exists(root)) Directory.Delete(root, true);
        lock (requests) requests.Clear();
        lock (slow) slow.Clear();
    }

    /// <summary>The next request for the URL is answered only after three seconds, as by a slow host.</summary>
    public static void Slow(string url) { lock (slow) slow.Add(FileOf(url)); }

    public static void Put(string url, string text) => Put(url, Encoding.UTF8.GetBytes(text));
    public static void Put(string url, byte[] bytes)
    {
        var path = FileOf(url);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes);
    }

    /// <summary>The requests received so far, oldest first.</summary>
    public static List<Request> Requests { get { lock (requests) return requests.ToList(); } }

    static string FileOf(string url)
    {
        var uri = new Uri(url);
        return Path.Combine(root, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
    }

    static void Serve(TcpClient client)
    {
        using (client)
            Serve(client.GetStream(), "http://");
    }

    static void Serve(Stream stream, string scheme)
    {
        using (stream)
        {
            // The head, up to the blank line; then the body by its Content-Length.
            var head = new List<byte>();
            while (head.Count < 4 || !(head[^4] == '\r' && head[^3] == '\n' && head[^2] == '\r' && head[^1] == '\n'))
            {
                int b = stream.ReadByte();
                if (b < 0) return;
                head.Add((byte)b);
            }
            var lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
            var first = lines[0].Split(' ');
            var headers = lines.Skip(1).Where(l => l.Contains(':')).ToDictionary(l => l.Substring(0, l.IndexOf(':')).Trim().ToLowerInvariant(), l => l.Substring(l.IndexOf(':') + 1).Trim());
            var body = new byte[headers.TryGetValue("content-length", out var length) ? int.Parse(length) : 0];
            for (int read = 0; read < body.Length;)
            {
                int n = stream.Read(body, read, body.Length - read);
                if (n <= 0) break;
                read += n;
            }

            // A proxy request names the whole URL; a direct one, or one inside a tunnel, only the path.
            string url = first[1].StartsWith("/") ? scheme + headers.GetValueOrDefault("host") + first[1] : first[1];
            var request = new Request { method = first[0], url = url };
            foreach (var pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split('=', 2);
                request.form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : string.Empty;
            }
            lock (requests) requests.Add(request);

            // CONNECT opens the tunnel of an https URL: TLS under the stand-in's certificate, then the request inside.
            if (request.method == "CONNECT")
            {
                stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n"));
                var tls = new SslStream(stream);
                tls.AuthenticateAsServer(certificate);
                Serve(tls, "https://");
                return;
            }
            string path = FileOf(url);
            bool late;
            lock (slow) late = slow.Remove(path);
            if (late) Thread.Sleep(3000);
            bool found = File.Exists(path);
            var content = found ? File.ReadAllBytes(path) : Encoding.ASCII.GetBytes("Not Found");
            var answer = Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(answer);
            stream.Write(content);
        }
    }
}

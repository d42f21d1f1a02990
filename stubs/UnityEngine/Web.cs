// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient (and file:// reads), done in the
// background; a coroutine yielding a WWW waits until it is done. Over https it trusts a valid certificate
// or the server stand-in's own, as a device with the test server's root installed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));
        public void AddField(string name, int value) => AddField(name, value.ToString());
        public byte[] data => new FormUrlEncodedContent(fields).ReadAsByteArrayAsync().Result;
    }

    public partial class WWW : IEnumerator, IDisposable
    {
        // The proxy is the process's default one (HttpClient.DefaultProxy), read on every request, so
        // the host's setting holds whenever it is made.
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { Proxy = new DefaultProxy(),
            ServerCertificateCustomValidationCallback = (message, cert, chain, errors) => errors == System.Net.Security.SslPolicyErrors.None || cert != null && cert.RawData.AsSpan().SequenceEqual(ServerStandIn.certificate?.RawData) }) { Timeout = TimeSpan.FromSeconds(20) };
        class DefaultProxy : System.Net.IWebProxy
        {
            public System.Net.ICredentials Credentials { get; set; }
            public Uri GetProxy(Uri destination) => HttpClient.DefaultProxy.GetProxy(destination);
            public bool IsBypassed(Uri host) => HttpClient.DefaultProxy.IsBypassed(host);
        }
        readonly Task task;
        byte[] data;
        public string url { get; }
        public string error { get; private set; }
        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Task.Run(async () =>
            {
                try
                {
                    // "file:///" + an absolute path gives four slashes, which Unity reads as that path.
                    if (url.StartsWith("file://")) { var u = new Uri(url); data = File.ReadAllBytes(u.IsUnc ? "/" + u.Host + Uri.UnescapeDataString(u.AbsolutePath) : u.LocalPath); return; }
                    using var resp = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                    data = await resp.Content.ReadAsByteArrayAsync();
                    if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
                catch (Exception e) { error = e.InnerException?.Message ?? e.Message; data = new byte[0]; }
            });
        }
        public bool isDone => task.IsCompleted;
        public float progress => isDone ? 1f : 0f;
        public byte[] bytes { get { task.Wait(); return data ?? new byte[0]; } }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes);
        public void Dispose() { }
        // Yielded from a coroutine, it is waited on like any nested enumerator.
        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !isDone;
        void IEnumerator.Reset() { }
    }
}

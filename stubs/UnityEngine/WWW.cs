// Stand-in for UnityEngine.WWW: really fetches a file:// address or an http(s):// one on this machine (synchronously, so it is
// done when yielded); any other host is not reached (this machine's network is closed): the request ends with an error.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        public string url { get; }
        public byte[] bytes { get; } = new byte[0];
        public string error { get; }
        public bool isDone => true;
        public float progress => 1f;
        public string text => System.Text.Encoding.UTF8.GetString(bytes);

        public WWW(string url)
        {
            this.url = url;
            try
            {
                var uri = new Uri(url);
                if (!uri.IsFile && !uri.IsLoopback) throw new HttpRequestException("Cannot resolve destination host " + uri.Host);
                bytes = uri.IsFile ? File.ReadAllBytes(uri.LocalPath) : client.GetByteArrayAsync(uri).GetAwaiter().GetResult();
            }
            catch (Exception e) { error = e.Message; }
        }
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
        public void Dispose() { }
    }
}

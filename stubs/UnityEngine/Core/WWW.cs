// Stand-in for the Unity engine API (UnityEngine.WWW): not Unity; a real HTTP GET with a short timeout.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };
        volatile bool finished;
        byte[] data = new byte[0];
        public readonly string url;
        // Stand-in only: when set, every request goes to this URL instead (tests serve it on 127.0.0.1).
        public static string urlOverride;
        public string error { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            string target = urlOverride ?? url;
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage r = await client.GetAsync(target);
                    data = await r.Content.ReadAsByteArrayAsync();
                    if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                catch (Exception e)
                {
                    error = e is TaskCanceledException ? "Request timeout" : e.Message;
                }
                finished = true;
            });
        }

        public bool isDone { get { return finished; } }
        public float progress { get { return finished ? 1f : 0f; } }
        public byte[] bytes { get { return data; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
        public override bool keepWaiting { get { return !finished; } }
        public void Dispose() { }
    }
}

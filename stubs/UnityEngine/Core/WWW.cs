// Stand-in for the Unity engine API (UnityEngine.WWW): not Unity; a real HTTP GET with a short timeout.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };
        volatile bool finished;
        // Stand-in only: when set, every request goes to this URL instead (tests keep off the network).
        public static string urlOverride;
        public string error { get; private set; }

        public WWW(string url)
        {
            string target = urlOverride ?? url;
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage r = await client.GetAsync(target);
                    if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                catch (Exception e)
                {
                    error = e is TaskCanceledException ? "Request timeout" : e.Message;
                }
                finished = true;
            });
        }

        public override bool keepWaiting { get { return !finished; } }
        public void Dispose() { }
    }
}

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Each test starts from an empty host: no objects, scenes or assets, empty PlayerPrefs, Photon disconnected.
    public abstract class HostTest
    {
        protected HostTest()
        {
            UnityHost.Reset();
            PhotonStandIn.Reset();
            SceneTransaction.Instance.Clear();
            UnityHost.ResourcesRoot = Shipped();
            AudioListener.pause = false;
            AdsStandIn.available = true;
            WWW.urlOverride = null;
        }

        // The data the game ships, in Assets/Resources of this repository.
        static string Shipped([CallerFilePath] string file = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "..", "Assets", "Resources"));
        }

        // With no ad to show, the game checks the connection: here it is answered on 127.0.0.1 (online) or refused
        // (a closed port). Runs the action, then frames until answered() tells that the check has opened its dialog.
        protected static void WithoutVideo(bool online, Action action, Func<bool> answered)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            WWW.urlOverride = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            AdsStandIn.available = false;
            using (HttpListener http = new HttpListener())
            {
                if (online)
                {
                    http.Prefixes.Add(WWW.urlOverride);
                    http.Start();
                    http.BeginGetContext(r => http.EndGetContext(r).Response.Close(), null);
                }
                action();
                for (int i = 0; i < 300 && !answered(); i++)
                {
                    UnityHost.Frame();
                    Thread.Sleep(10);
                }
            }
        }

        // What the game logs (Debug.Log prints to the console) while the action runs.
        protected static string Logged(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return log.ToString();
        }

        protected static void NoExceptions()
        {
            Assert.Empty(UnityHost.Exceptions);
        }
    }
}

using System.IO;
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

        protected static void NoExceptions()
        {
            Assert.Empty(UnityHost.Exceptions);
        }
    }
}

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
        }

        protected static void NoExceptions()
        {
            Assert.Empty(UnityHost.Exceptions);
        }
    }
}

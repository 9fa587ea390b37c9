// Stand-in for GameSparks.Core.GS (the GameSparks backend SDK): the service is never available and nobody is authenticated.
using System;

namespace GameSparks.Core
{
    public interface IGSPlatform
    {
        string DeviceId { get; }
    }

    public class GSInstance
    {
        public IGSPlatform GSPlatform { get; set; } = new HostPlatform();

        class HostPlatform : IGSPlatform
        {
            public string DeviceId { get { return Environment.MachineName; } }
        }
    }

    public static class GS
    {
        public static bool Available { get { return false; } }
        public static bool Authenticated { get { return false; } }
        public static int Version { get { return 0; } }
        public static GSInstance Instance { get; } = new GSInstance();
        // Called when the service becomes available: it never does here.
        public static Action<bool> GameSparksAvailable { get; set; }
    }
}

/*
 * Chooses the Common adapter by name: exactly Gamesparks gives the GameSparks adapter, while null,
 * any other text or different casing logs a message and gives the mock.
 */
using System;

namespace BrataRen.Framework.Services.GameBackend.Common
{
    public static class CommonRemoteAdapterFactory
    {
        public static ICommonRemoteAdapter GetCommonServiceAdapter(string type = null)
        {
            if ("Gamesparks".Equals(type))
            {
                return new GameSparksCommonRemoteAdapter();
            }

            GameBackendService.LogMock("[CommonRemoteAdapterFactory] Using the mock adapter for the Common Remote Adapter.");
            return new MockCommonRemoteAdapter();
        }
    }
}

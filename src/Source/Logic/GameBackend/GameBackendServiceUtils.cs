/*
 * Static helpers the GameSparks adapters use to reach local storage, the user service and the
 * backend state. Service lookups catch exceptions, log them and return null, so callers test for
 * null instead of catching. The availability and authentication checks read the adapter name from
 * the framework context on every call.
 */
using GameSparks.Core;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.User;
using System;

namespace BrataRen.Framework.Services.GameBackend
{
    internal static class GameBackendServiceUtils
    {
        /// <summary>
        /// A failed ServiceLocator lookup is logged and turned into null; the adapters then skip
        /// saving or reading local values.
        /// </summary>
        internal static IPersistencyService GetLocalDBProvider()
        {
            try
            {
                return ServiceLocator.Instance.GetService<IPersistencyService>();
            }
            catch (Exception ex)
            {
                GameBackendService.Log("Could not get local database provider. Error details: " + ex.Message);
            }

            return null;
        }

        internal static string GetGameSparksDeviceAuthPlayerID()
        {
            var db = GetLocalDBProvider();
            if (db == null)
            {
                GameBackendService.Log("Could not get GameSparks Device Auth Player ID; because local DB Provider is null.");
                return null;
            }

            return db.GetString("gamesparksPlayerID", null);
        }

        /// <summary>
        /// Reads the key the GameSparks adapter writes on first authentication, returning null when
        /// it was never saved.
        /// </summary>
        internal static string GetStoredDeviceID()
        {
            var db = GetLocalDBProvider();
            if (db == null)
            {
                GameBackendService.Log("Could not get the store device ID; because local DB Provider is null.");
                return null;
            }

            return db.GetString("gamesparksDeviceID", null);
        }

        internal static string GetServogramUserID()
        {
            try
            {
                return ServiceLocator.Instance.GetService<IUserService>().GetUserID();
            }
            catch (Exception ex)
            {
                GameBackendService.Log("Could not get the Servogram User ID from the UserService. Error details: " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// The name Gamesparks defers to the SDK, Mock is always available, and any other name
        /// throws GameBackendServiceException rather than returning false.
        /// </summary>
        internal static bool IsAvailable()
        {
            var frameworkContext = BrataRen.Framework.Context.Context.GetInstance();
            var backendAdapterStr = frameworkContext.GetData("ctx/gamebackend", "gameBackendAdapter").ToString();

            if (backendAdapterStr.Equals("Gamesparks"))
            {
                return GS.Available;
            }
            else if (backendAdapterStr.Equals("Mock"))
            {
                return true;
            }
            else
            {
                throw new GameBackendServiceException("You should implement the 'GameBackendServiceUtils.IsAvailable' method for the " + backendAdapterStr + " adapter.");
            }
        }

        /// <summary>
        /// Under Mock this reports authenticated whether or not the mock adapter's Authenticate has
        /// run; other names follow the same three-way rule as IsAvailable.
        /// </summary>
        internal static bool IsAuthenticated()
        {
            var frameworkContext = BrataRen.Framework.Context.Context.GetInstance();
            var backendAdapterStr = frameworkContext.GetData("ctx/gamebackend", "gameBackendAdapter").ToString();

            if (backendAdapterStr.Equals("Gamesparks"))
            {
                return GameSparks.Core.GS.Authenticated;
            }
            else if (backendAdapterStr.Equals("Mock"))
            {
                return true;
            }
            else
            {
                throw new GameBackendServiceException("You should implement the 'GameBackendServiceUtils.IsAuthenticated' method for the " + backendAdapterStr + " adapter.");
            }
        }

        [Obsolete("Use GGPlatform and GGApp.PlatformStr")]
        internal static string GetPlatform()
        {
            // Always returns the fixed android string, whatever the running platform.
            return "android";
        }
    }
}

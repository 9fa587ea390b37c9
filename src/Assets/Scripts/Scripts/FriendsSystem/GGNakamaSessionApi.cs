using System;
using System.Threading.Tasks;
using Nakama;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Friends
{
	/// <summary>
	/// The Nakama client, the device session and the account of the signed-in player.
	/// The server is chosen by the settings NAKAMA_SCHEME (http), NAKAMA_HOST (127.0.0.1), NAKAMA_PORT (7350)
	/// and NAKAMA_SERVER_KEY (the profile's key); the profile's own address is not used.
	/// </summary>
	public class GGNakamaSessionApi
	{
		public class ServerProfile
		{
			public string host { get; set; }
			public int port { get; set; }
			public bool isSecure { get; set; }
			public string serverKey { get; set; }
		}

		private const string PREFS_KEY__AUTH_TOKEN = "nakama_auth_token";
		private const string PREFS_KEY__REFRESH_TOKEN = "nakama_refresh_token";

		public IClient client { get; private set; }
		public ISession session { get; private set; }
		public IApiAccount account { get; private set; }

		// Raised when the player signs in to the server (once a session, not on each check)
		public event Action<GGNakamaSessionApi> Authenticated;

		public bool isAuthenticated
		{
			get { return session != null && !session.IsExpired && account != null; }
		}

		public GGNakamaSessionApi(ServerProfile i_profile)
		{
			string scheme = Setting("NAKAMA_SCHEME", "http");
			string host = Setting("NAKAMA_HOST", "127.0.0.1");
			int port = int.Parse(Setting("NAKAMA_PORT", "7350"));
			string serverKey = Setting("NAKAMA_SERVER_KEY", i_profile.serverKey);

			client = new Client(scheme, host, port, serverKey);
		}

		public async Task<bool> Authenticate()
		{
			try
			{
				if (session == null && PlayerPrefs.HasKey(PREFS_KEY__AUTH_TOKEN))
				{
					session = Session.Restore(PlayerPrefs.GetString(PREFS_KEY__AUTH_TOKEN), PlayerPrefs.GetString(PREFS_KEY__REFRESH_TOKEN, null));
				}

				if (session == null || session.HasExpired(DateTime.UtcNow.AddMinutes(1)))
				{
					session = await client.AuthenticateDeviceAsync(LorraVex.GetUserService().GetDeviceID());
					PlayerPrefs.SetString(PREFS_KEY__AUTH_TOKEN, session.AuthToken);
					PlayerPrefs.SetString(PREFS_KEY__REFRESH_TOKEN, session.RefreshToken);
					PlayerPrefs.Save();
				}

				bool signingIn = account == null;
				await FetchAccount();
				if (signingIn) Authenticated?.Invoke(this);
				return true;
			}
			catch (Exception e)
			{
				Debug.LogWarning("[Nakama] Authentication failed: " + e.Message);
				session = null;
				account = null;
				return false;
			}
		}

		public async Task FetchAccount()
		{
			account = await client.GetAccountAsync(session);
		}

		public void Invalidate()
		{
			session = null;
			account = null;
			PlayerPrefs.DeleteKey(PREFS_KEY__AUTH_TOKEN);
			PlayerPrefs.DeleteKey(PREFS_KEY__REFRESH_TOKEN);
			PlayerPrefs.Save();
		}

		private static string Setting(string i_name, string i_default)
		{
			string value = System.Environment.GetEnvironmentVariable(i_name);
			return string.IsNullOrEmpty(value) ? i_default : value;
		}
	}
}

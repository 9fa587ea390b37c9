using System;
using System.Globalization;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The data policy gate (GDPRClientService and its canvas) and the push contact, with the servers' stand-in.</summary>
	public class PrivacyTests : EngineTest
	{
		[Fact]
		public void AFirstStartInTheEEAShowsTheGateAndTheServerKeepsTheTermsAndTheRefusedConsent()
		{
			using var servers = Servers.BackendServers.Start();
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("en-GB");
			try
			{
				var host = new Player.Host();
				host.Start();
				Frames.Run(30);
				Assert.Equal("tapped AcceptButton", host.Execute("tap AcceptButton"));
				Assert.Equal("tapped DenyButton", host.Execute("tap DenyButton"));
				string user = LorraVex.GetUserService().GetUserID();
				Assert.True(Frames.RunUntil(() => servers.DataPolicy(user)?["consent"]?.GetValue<string>() == "DENY", 300));
				Assert.Equal("ACCEPT", servers.DataPolicy(user)["termsOfService"].GetValue<string>());
				Assert.Equal(ConsentStatus.DENY, ((GDPRClientService)LorraVex.GetGDPRService()).GetConsentStatus());
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void WithThePushSettingTheDevicesContactReachesTheMessagingServer()
		{
			using var servers = Servers.BackendServers.Start();
			Environment.SetEnvironmentVariable("PUSH_NOTIFICATIONS", "granted");
			try
			{
				new Player.Host().Start();
				Assert.True(Frames.RunUntil(() => Game.GameState == GameStateID.WorldMap, 3000));
				string zid = null;
				LorraVex.GetZIDService().GetZID(z => zid = z, () => { });
				Assert.True(Frames.RunUntil(() => zid != null && servers.PushContact(zid) != null, 600));
				Assert.Equal(LorraVex.GetPushNotification().GetToken(), servers.PushContact(zid)["token"].GetValue<string>());
			}
			finally
			{
				Environment.SetEnvironmentVariable("PUSH_NOTIFICATIONS", null);
			}
		}
	}
}

using System.Globalization;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The data policy gate (GDPRClientService and its canvas) with the servers' stand-in.</summary>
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
	}
}

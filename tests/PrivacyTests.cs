using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The data policy gate (GDPRClientService and its canvas) and the push contact, with the servers' stand-in.</summary>
	public class PrivacyTests : EngineTest
	{
		[Fact]
		public void AFirstStartInTheEEAAcceptsTheTermsAndTheConsentByDefaultAndShowsNoDialogAtTheNextStart()
		{
			using var servers = Servers.BackendServers.Start();
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("en-GB");
			Environment.SetEnvironmentVariable("LANG", "en_GB.UTF-8"); // the restarted player's device is in the EEA too
			try
			{
				var host = Boot(); // no gate waits for a tap: the dialogs' Awake accepts when the controller first shows them
				string user = LorraVex.GetUserService().GetUserID();
				Assert.True(Frames.RunUntil(() => servers.DataPolicy(user)?["consent"]?.GetValue<string>() == "ACCEPT", 300));
				Assert.Equal("ACCEPT", servers.DataPolicy(user)["termsOfService"].GetValue<string>());
				Assert.DoesNotContain("Dialog", host.Execute("screen"));
				host.Execute("quit");

				string restart = RunPlayer("frames 600", "screen", "quit");
				Assert.Contains("(First Time = False, Showed Once = True)", restart);
				Assert.DoesNotContain("NoticeDialog", restart);
				Assert.DoesNotContain("ConsentDialog", restart);
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
				Environment.SetEnvironmentVariable("LANG", null);
			}
		}

		[Fact]
		public void ConsentAcceptedAtTheGateIsRefusedLaterFromThePrivacySettingsAndKeptAcrossARestart()
		{
			using var servers = Servers.BackendServers.Start();
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("en-GB");
			Environment.SetEnvironmentVariable("LANG", "en_GB.UTF-8"); // the restarted player's device is in the EEA too
			try
			{
				var host = Boot();
				string user = LorraVex.GetUserService().GetUserID();
				Assert.True(Frames.RunUntil(() => servers.DataPolicy(user)?["consent"]?.GetValue<string>() == "ACCEPT", 300));
				host.Execute("tap SettingsButton");
				host.Execute("tap PrivacyPolicyButton");
				Assert.Equal("tapped ChangeConsentStatusButton", host.Execute("tap ChangeConsentStatusButton"));
				Assert.Matches(@"\n    ConsentSwitch\n      On\n", host.Execute("screen")); // the switch shows the gate's consent
				host.Execute("tap ConsentSwitch");
				host.Execute("tap OkButton");
				Assert.True(Frames.RunUntil(() => servers.DataPolicy(user)["consent"].GetValue<string>() == "DENY", 300));
				host.Execute("quit");

				string restart = RunPlayer("frames 600", "quit");
				Assert.Contains("(First Time = False, Showed Once = True)", restart); // no gate again
				Assert.Contains("\"data_policy_consent_status\":\"2\"", File.ReadAllText(Path.Combine(DataPath, "persistency.json"))); // DENY kept
				Assert.Equal("DENY", servers.DataPolicy(user)["consent"].GetValue<string>());
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
				Environment.SetEnvironmentVariable("LANG", null);
			}
		}

		[Fact]
		public void TheSettingsPrivacyButtonReachesShowMyDataWithTheMailedCodeAndDeleteMyDataOnTheServer()
		{
			var mail = new StringWriter();
			TextWriter log = TextWriter.Synchronized(mail); // the servers' log, where the GDPR server writes the mails it sends
			using var servers = Servers.BackendServers.Start(log);
			var host = Boot();
			string user = LorraVex.GetUserService().GetUserID();
			host.Execute("tap SettingsButton");
			host.Execute("tap PrivacyPolicyButton");
			var dialogs = UnityEngine.Object.FindObjectOfType<GDPRDialogController>();
			Assert.Equal(GDPRDialogController.DialogType.PrivacySettings, dialogs.CurrentDialogType);
			host.Execute("tap ShowMyDataButton");
			host.Execute("type EmailInput player@mail.test");
			host.Execute("tap SubmitEmailButton");
			Assert.True(Frames.RunUntil(() => GameObject.Find("ConfirmationDialog") != null, 3000));
			Assert.Equal("player@mail.test", servers.DataPolicy(user)["email"].GetValue<string>());
			string LastCode(string to) { lock (log) return Regex.Matches(mail.ToString(), "GDPR mail to " + Regex.Escape(to) + @": your verification code is (\d{6})")[^1].Groups[1].Value; }
			string code = LastCode("player@mail.test");
			host.Execute("type CodeInput " + (code == "000000" ? "000001" : "000000"));
			host.Execute("tap SubmitCodeButton");
			Assert.True(Frames.RunUntil(() => GameObject.Find("ErrorDialog") != null, 3000), "a wrong code was not refused");
			host.Execute("tap ErrorOkButton");
			host.Execute("tap PrivacyPolicyButton");
			host.Execute("tap ShowMyDataButton");
			host.Execute("type EmailInput player+dragons@mail.games"); // a plus, and a top-level domain of five letters
			host.Execute("tap SubmitEmailButton");
			Assert.True(Frames.RunUntil(() => GameObject.Find("ConfirmationDialog") != null, 3000));
			Assert.Equal("player+dragons@mail.games", servers.DataPolicy(user)["email"].GetValue<string>());
			host.Execute("type CodeInput " + LastCode("player+dragons@mail.games"));
			host.Execute("tap SubmitCodeButton");
			Assert.True(Frames.RunUntil(() => GameObject.Find("SuccessDialog") != null, 3000), "the mailed code was not accepted");
			host.Execute("tap SuccessOkButton");
			host.Execute("tap PrivacyPolicyButton");
			host.Execute("tap DeleteMyDataButton");
			host.Execute("tap DeleteYesButton");
			Assert.Equal("tapped DeleteConfirmYesButton", host.Execute("tap DeleteConfirmYesButton"));
			Assert.True(Frames.RunUntil(() => GameObject.Find("DeletedDataDialog") != null, 3000));
			Assert.Null(servers.DataPolicy(user));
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

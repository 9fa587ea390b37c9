using BrataRen.Framework.Services.DataPolicy;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class UiTests : EngineTest
	{
		Servers.BackendServers m_servers;
		Player.Host m_host;

		public override void Dispose()
		{
			m_servers?.Dispose();
			base.Dispose();
		}

		// the world map as the start reaches it: its scene's UI root holds the modal panel and the popup manager
		void UiScene()
		{
			m_servers = Servers.BackendServers.Start();
			m_host = new Player.Host();
			m_host.Start();
			Assert.True(Frames.RunUntil(() => Game.GameState == GameStateID.WorldMap, 3000), "the boot did not reach the world map");
			Frames.Run(30);
		}

		static Component_NGUI_ModalDialog1ButtonPlain Shown()
		{
			Component_NGUI_ModalDialog1ButtonPlain dialog = null;
			Frames.RunUntil(() => (dialog = Object.FindObjectOfType<Component_NGUI_ModalDialog1ButtonPlain>()) != null, 10);
			return dialog;
		}

		// a finger's tap on the shown dialog's button, as the player's tap line makes it
		void Tap(string button)
		{
			Assert.Equal("tapped " + button, m_host.Execute("tap " + button));
		}

		[Fact]
		public void PopupShowsAOneButtonDialogAndItsButtonRunsTheCallbacks()
		{
			UiScene();
			int confirmed = 0, closed = 0;
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button("Hail!", "Not enough gems.", "OK", true, () => closed++, () => confirmed++));
			Component_NGUI_ModalDialog1ButtonPlain dialog = Shown();
			Assert.NotNull(dialog);
			Assert.Equal(("Hail!", "Not enough gems.", "OK"), (dialog.Header.text, dialog.Body.text, dialog.Button.text));
			GameObject backdrop = GameObject.Find("ScreenBackdrop(Clone)");
			Assert.True(backdrop.activeInHierarchy);

			Tap("Button");
			Assert.Equal(1, confirmed);
			Assert.True(Frames.RunUntil(() => dialog == null, 60)); // it hides, then is gone
			Assert.Equal(1, closed);
			Assert.False(backdrop.activeInHierarchy);
			Assert.Empty(Frames.Exceptions);
		}

		static Component_NGUI_ModalDialog1ButtonPlain Dialog(string header)
		{
			foreach (var d in Object.FindObjectsOfType<Component_NGUI_ModalDialog1ButtonPlain>())
				if (d.Header.text == header) return d;
			return null;
		}

		[Fact]
		public void PopupsQueuedWaitTheirTurnAndAStackedOneComesFirst()
		{
			UiScene();
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button("First", "1"));
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button("Queued", "2"), PopupAdditionMode.ENQUEUE);
			Frames.Run(10);
			Assert.NotNull(Dialog("First"));
			Assert.Null(Dialog("Queued"));

			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button("Urgent", "3"), PopupAdditionMode.STACK);
			Assert.True(Frames.RunUntil(() => Dialog("Urgent") != null && Dialog("First") == null, 60));
			Tap("CloseBox");
			Assert.True(Frames.RunUntil(() => Dialog("Urgent") == null && Dialog("First") != null, 60)); // the one it covered comes back
			Tap("Button");
			Assert.True(Frames.RunUntil(() => Dialog("First") == null && Dialog("Queued") != null, 60));
			Assert.Empty(Frames.Exceptions);
		}

		[Fact]
		public void MarkdownBecomesTextMeshProRichText()
		{
			string text = Util.MarkDownToTextMeshProRichText("# Terms\n\nRead **this** and *that*, see [the site](https://example.org).\n\n- one\n- two\n\n`code`");
			Assert.Contains("<size=+1>Terms</size>", text);
			Assert.Contains("Read <b>this</b> and that, see <color=#1078FC><b><link=\"https://example.org\">the site</link></b></color>.", text);
			Assert.Contains("<indent=15%>one</indent>", text);
			Assert.Contains("<mark=#cecece><color=#000000>code</color></mark>", text);
			Assert.DoesNotContain("<p>", text);
		}

		[Fact]
		public void PlayersInTheEeaAreToldApartByTheirLocale()
		{
			Assert.True(Util.IsEEAUser("fr_FR"));
			Assert.True(Util.IsEEAUser("en_gb"));
			Assert.False(Util.IsEEAUser("en_US"));
			Assert.False(Util.IsEEAUser("de")); // no country
			Assert.Throws<System.ArgumentException>(() => Util.IsEEAUser(""));
		}
	}
}

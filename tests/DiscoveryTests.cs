using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>The discovery job: the first Flower_2 a player makes (Level_1 holds only Flower_1) becomes a discovery, shown and saved.</summary>
	public class DiscoveryTests : EngineTest
	{
		[Fact]
		public void TheFirstFlower2MadeIsDiscoveredShownAndKeptAcrossARestart()
		{
			// Definitions outlive an engine in this process: nothing is discovered yet, as in a new program.
			foreach (MatchObjectDefinition def in MatchObjectDefinition.Definitions.Values) def.m_discoveryState = DiscoveryItemStateID.Undiscovered;
			Menu_ItemsDiscovered.NewDiscoveryList.Clear();
			MatchObjectDefinition daisy;
			using (Servers.BackendServers.Start())
			{
				var host = Boot();
				Enter(host, "Level_1");
				Frames.Run(30);
				host.Execute("tap TomeTipWindow"); // the level's start tip (once only), read and closed; its cinematic plays
				Frames.Run(100);
				daisy = MatchObjectDefinition.Definitions["Flower_2"];
				Assert.Equal(DiscoveryItemStateID.Undiscovered, daisy.m_discoveryState);

				// Three Flower_1 touch: the finger drags the one in [3,0] to [2,0].
				Board board = Singleton<Board>.Instance;
				DrawnObject flower = DrawnObject.GetAllDrawnObjects().Single(o => o.Definition.PrefabName == "Flower_1" && board.GetCell(o.X, o.Y).XIndex == 3 && board.GetCell(o.X, o.Y).YIndex == 0);
				Cell to = board.GetCell(2, 0, false, false);
				Vector3 from = Camera.main.WorldToScreenPoint(flower.Root.transform.position), target = Camera.main.WorldToScreenPoint(new Vector3(to.X, to.Y, 0f));
				Frames.Press(from);
				for (int i = 1; i <= 10; i++) Frames.Move(Vector3.Lerp(from, target, i / 10f));
				Frames.Release(target);
				Assert.True(Frames.RunUntil(() => DrawnObject.GetAllDrawnObjects().Any(o => o.Definition == daisy), 300), "no Flower_2 was made");
				Frames.Run(2);

				Assert.Equal(DiscoveryItemStateID.JustDiscoveredAndUnlockable, daisy.m_discoveryState);
				Assert.Contains("FloatingText: \"Daisy discovered!\"", host.Execute("screen"));
				Frames.Run(60);

				// The HUD's discovery button opens the chain's discovery popup; tapping the new item unlocks it.
				Assert.Equal("tapped DiscoveryButton", host.Execute("tap DiscoveryButton"));
				Frames.Run(30);
				string popup = host.Execute("screen");
				Assert.Contains("HeaderDiscovery: \"New Discovery!\"", popup);
				Assert.Contains("Chain: \"Flowers\"", popup);
				ScrollItem_ItemDiscovered item = Object.FindObjectsOfType<ScrollItem_ItemDiscovered>().Single(s => s.m_labelLevel.text == "Level 2");
				Assert.Equal("You discovered it!", item.m_questionMarks.text);
				Assert.Equal("tapped NGUI_ItemDiscovered_Scroll_Item(Clone)", host.Execute("tap NGUI_ItemDiscovered_Scroll_Item(Clone) 2")); // the chain's second
				Frames.Run(30);
				Assert.Equal(DiscoveryItemStateID.Discovered, daisy.m_discoveryState);
				Assert.Contains("Name: \"Daisy\"", host.Execute("screen"));
				Assert.Empty(Frames.Exceptions);
				host.Execute("quit");
			}

			// A new start of the player program on the same data: the popup of Flower_2's chain shows it discovered.
			string session = RunPlayer("frames 1500", "ShowDiscoveryPopupForObj Flower_2", "frames 30", "screen", "quit");
			Assert.Contains("Chain: \"Flowers\"", session);
			Assert.Contains("Name: \"Daisy\"", session);
		}
	}
}

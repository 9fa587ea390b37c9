/*
 * Modal whose open and close go through its transition. A static reference lets other code close
 * it without holding an instance.
 */
using UnityEngine;

namespace BrataRen.MergeDragons.Components.GGCompetition
{
    public class GGCompetitionLeaderboardModal : MonoBehaviour
    {
		/// <summary>
		/// The most recently enabled modal wins. It stays null until one is enabled, and
		/// CloseWindow does nothing then.
		/// </summary>
		static GGCompetitionLeaderboardModal Instance;
		public Component_NGUI_UITransition m_transitioner;
		void OnEnable()
		{
			Instance = this;
		}
		public void Show(string leaderboardKey)
		{
			this.m_transitioner.Show();
		}
		public void Hide()
		{
			this.m_transitioner.Hide();

		}
		public static void CloseWindow()
		{
			if (Instance != null)
			{
				Instance.Hide();
			}
		}
    }
}

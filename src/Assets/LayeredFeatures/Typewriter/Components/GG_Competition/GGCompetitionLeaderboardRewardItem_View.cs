/*
 * Reward row inside a scroll view that shows or hides its icon based on the scroll panel's
 * vertical clip offset.
 */
using UnityEngine;

namespace BrataRen.MergeDragons.Components.GGCompetition
{
	public class GGCompetitionLeaderboardRewardItem_View : MonoBehaviour
	{
		public UILabel multiplier;
		public Component_NGUI_DrawnObjectIcon icon;

		private bool initComplete;
		public int tier;
		UIScrollView scrollView;

		/// <summary>
		/// Start caches the icon and the scroll view from the drag component, so both must be
		/// present on this object and its children.
		/// </summary>
		private void Start()
		{
			icon = GetComponentInChildren<Component_NGUI_DrawnObjectIcon>();
			scrollView = GetComponent<UIDragScrollView>().scrollView;
		}

		private void Update()
		{
			float offset = scrollView.panel.clipOffset.y;

			// Nothing is toggled until Init is called.
			if (initComplete)
			{
				// The icon stays visible unless the offset falls outside the inclusive window for
				// this tier. For example, tier 2 hides it at -541 or 506 and shows it at 0. Tiers
				// outside 0–4 always show it.
				bool noob = true;
				switch (tier)
				{
					case 0:
						if (offset < -120 || offset > 920)
						{
							noob = false;
						}
						break;
					case 1:
						if (offset < -305 || offset > 750)
						{
							noob = false;
						}
						break;
					case 2:
						if (offset < -540 || offset > 505)
						{
							noob = false;
						}
						break;
					case 3:
						if (offset < -850 || offset > 194)
						{
							noob = false;
						}
						break;
					case 4:
						if (offset < -1230 || offset > -177)
						{
							noob = false;
						}
						break;
				}
				// SetActive is called only when the state actually changes.
				if (icon.gameObject.activeSelf != noob)
				{
					icon.gameObject.SetActive(noob);
				}
			}
		}

		public void Init()
		{
			initComplete = true;
		}
	}
}

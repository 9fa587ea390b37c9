/*
 * Holds score banner label references; its only runtime behaviour is logging an error on Awake.
 */
using UnityEngine;
using BrataRen.MergeDragons.BrataRen.Game.EventsKind2;

namespace BrataRen.MergeDragons.Components.GGCompetition
{
	public class GGScorePuzzleBannerView : MonoBehaviour
	{
		public UILabel currentScore;
		public UILabel bestScore;
		public GameObject newRecord;
		void Awake()
		{
			Debug.LogError("Competition events are deprecated!");
		}
	}
}

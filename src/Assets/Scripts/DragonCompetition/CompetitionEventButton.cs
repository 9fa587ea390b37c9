/*
 * Exposes button widget fields, but Awake only logs an error that competition events are
 * deprecated.
 */
using UnityEngine;
using BrataRen.MergeDragons;

public class CompetitionEventButton : MonoBehaviour
{
	public UILabel Label;
	public GameObject Rays;
	public UISprite TimerBackground;
	public UILabel LivesLeftLabel;

	void Awake()
	{
		Debug.LogError("Competition events are deprecated!");
	}
}

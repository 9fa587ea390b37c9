using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// A locked chest's look under the locked chest appearance test: the test graphic while the test changes the appearance, else the default.
/// </summary>
public class LockedChestTestGraphicSwap : MonoBehaviour {
	public GameObject defaultGraphic;
	public GameObject testGraphic;

	public void Init() {
		bool useTestGraphic = MergeDragonsAppConfig.LOCKED_CHEST_APPEARANCE_MULTIPLIER != 1f;
		if (defaultGraphic != null) defaultGraphic.SetActive(!useTestGraphic);
		if (testGraphic != null) testGraphic.SetActive(useTestGraphic);
	}
}

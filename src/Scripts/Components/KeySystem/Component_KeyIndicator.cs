using UnityEngine;
using I2.Loc;

namespace BrataRen.MergeDragons.KeySystem
{
	// Marks an object that opens a keyhole; tapping it explains what it is for.
	public class Component_KeyIndicator : MonoBehaviour
	{
		public void ShowInfoPopup()
		{
			DrawnObject owner = GetComponent<DrawnObject>();
			FloatingText.CreateInfoText(owner.Definition.EnglishName, InfoTextColorID.Green, owner);
		}
	}
}

/*
 * Puts an icon name and main text into a speech bubble, and shows the info label only when the
 * info text is non-empty.
 */
using UnityEngine;

public class GGGenericSpeechBubble : MonoBehaviour
{
	public UISprite iconSprite;
	public UILabel textLabel;
	public UILabel infoLabel;


	public void SetInfo(string iconName, string text, string info)
	{
		this.iconSprite.spriteName = iconName;
		this.textLabel.text = text;
		this.infoLabel.gameObject.SetActive(!string.IsNullOrEmpty(info));
		this.infoLabel.text = info;
	}
}

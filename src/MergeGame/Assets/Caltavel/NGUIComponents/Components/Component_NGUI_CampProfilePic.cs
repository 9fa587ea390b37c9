/*
 * Shows one selectable profile picture. Init first tries a bundled resource with the given name
 * and otherwise treats the name as a web address, which Update downloads in a coroutine once the
 * object is active. Either way the texture goes to the UITexture if one is assigned, or else to
 * the SpriteRenderer. Clicking the picture highlights it and reports its name to the callback
 * given to Init.
 */
using UnityEngine;
using System.Collections;
using BrataRen.MergeDragons;

public class Component_NGUI_CampProfilePic : MonoBehaviour {

	public SpriteRenderer SpriteRenderer;
	public UITexture ProfilePicture;
	public GameObject Highlight;
	public GameObject FbFrame;

	private System.Action<string> _onProfilePicClicked;
	private string _pictureUrl;
	private bool _waitingToLoadPicture;

	public void Init(string pictureUrl, System.Action<string> OnProfilePicClicked=null){
		
		// An empty name falls back to a bundled default picture, so the resource lookup below
		// always gets a real name.
		if(string.IsNullOrEmpty(pictureUrl)){
			pictureUrl = "Profile_picture_9";
		}

		_onProfilePicClicked = OnProfilePicClicked;
		_pictureUrl = pictureUrl;
		Texture tex = (Texture)Resources.Load(pictureUrl);
		if (tex != null)
		{
			if (ProfilePicture != null)
			{
				ProfilePicture.mainTexture = tex;
			}
			else
			{
				// Pixels per unit is twice the width, so a 256-pixel texture gets 512 and the
				// sprite is 0.5 units wide whatever its size.
				SpriteRenderer.sprite = Sprite.Create (tex as Texture2D, new Rect (0, 0, tex.width, tex.height), new Vector2 (0.5f, 0.5f), (float)tex.width/0.5f);
			}
		}
		else
		{
			// Not a bundled resource, so the name is downloaded later from Update.
			_waitingToLoadPicture = true;
		}

		if (FbFrame != null)
		{
			// The frame is shown only for downloaded pictures, not for bundled ones.
			FbFrame.SetActive (tex == null);
		}
	}

	private void Update()
	{
		if (_waitingToLoadPicture && gameObject.activeSelf)
		{
			// Cleared before starting so each Init starts at most one download.
			_waitingToLoadPicture = false;
			StartCoroutine (LoadProfileTexture (_pictureUrl));
		}
	}

	private IEnumerator LoadProfileTexture (string pictureUrl)
	{
		string url = pictureUrl;
		using (var www = new WWW(@url)) 
		{
			while (!www.isDone)
			{
				yield return null;
			}

			// On a failed request the texture stays null and the picture already shown is left
			// unchanged.
			Texture2D tex = string.IsNullOrEmpty(www.error) ? www.texture : null;
			if (tex != null)
			{
				if (ProfilePicture != null)
				{
					ProfilePicture.mainTexture = tex;
				}
				else
				{
					SpriteRenderer.sprite = Sprite.Create (tex, new Rect (0, 0, tex.width, tex.height), new Vector2 (0.5f, 0.5f), (float)tex.width/0.5f);
				}
			}
		}
	}

	public void SetIsActive(bool isActive){
		Highlight.SetActive (isActive);
	}

	public void OnPictureClicked(){
		// Without a callback, a click neither highlights the picture nor reports it.
		if (_onProfilePicClicked != null)
		{
			SetIsActive (true);
			_onProfilePicClicked.Invoke (_pictureUrl);
		}
	}
}

/*
 * Turns clicks on TextMeshPro links into GDPR dialog controller requests. On a click it finds the
 * enclosing dialog, caching it once found, and asks that dialog for the controller and its dialog
 * type. It then finds the link under the pointer and dispatches by link id.
 */
using BrataRen.Framework.Services.DataPolicy.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class TextClickHandler : MonoBehaviour, IPointerClickHandler
{
	private GameObject dialogRoot;

	public void OnPointerClick(PointerEventData eventData) {
		// The walk checks this object and then up to four ancestors for a name ending in Dialog; a
		// text three levels below the dialog is found on the fourth check. If none is found,
		// nothing is cached and the search repeats on the next click.
		if (dialogRoot == null) {
			GameObject currentGameObject = gameObject;
			int depth = 5;
			int currentDepth = 0;
			bool found = false;
			while (!found && ++currentDepth <= depth) {
				if (string.IsNullOrEmpty(currentGameObject.name) || !currentGameObject.name.EndsWith("Dialog")) {
					Transform parent = currentGameObject.transform.parent;
					if (parent == null) {
						break;
					}
					currentGameObject = parent.gameObject;
				} else {
					found = true;
				}
			}

			if (found) {
				dialogRoot = currentGameObject;
			}
		}

		IGDPRControllerAware controllerAwareDialog = dialogRoot == null ? null : dialogRoot.GetComponent<IGDPRControllerAware>();
		if (controllerAwareDialog == null) {
			Debug.LogError("TextClickHandler should be used with IGDPRControllerAware.");
			return;
		}
		GDPRDialogController dialogController = controllerAwareDialog.GetGDPRDialogController();

		TextMeshProUGUI textMeshPro = GetComponent<TextMeshProUGUI>();

		if (textMeshPro == null) {
			Debug.LogError("TextClickHandler should be used with TextMeshProUGUI.");
			return;
		}

		// -1 means the pointer is over no link; an unrecognised link id is also ignored.
		int linkIndex = TMP_TextUtilities.FindIntersectingLink(textMeshPro, Input.mousePosition, null);

		if (linkIndex != -1) {
			TMP_LinkInfo linkInfo = textMeshPro.textInfo.linkInfo[linkIndex];

			if (isLinkIdEquals(linkInfo, "tosLink")) {
				dialogController.HandleTermsOfServiceOpenRequest(controllerAwareDialog.GetDialogType());
			} else if (isLinkIdEquals(linkInfo, "privacyPolicyLink")) {
				dialogController.HandlePrivacyPolicyOpenRequest(controllerAwareDialog.GetDialogType());
			} else if (isLinkIdEquals(linkInfo, "gramPrivacyPolicyLink")) {
				dialogController.HandleGramPrivacyPolicyOpenRequest(controllerAwareDialog.GetDialogType());
			} else if (isLinkIdEquals(linkInfo, "legalAds")) {
				dialogController.HandleLegalAdsOpenRequest(controllerAwareDialog.GetDialogType());
			}
		}
	}

	private bool isLinkIdEquals(TMP_LinkInfo linkInfo, string value) {
		// A hash match returns true at once; otherwise the link name string is compared exactly.
		if (linkInfo.hashCode == value.GetHashCode()) {
			return true;
		}

		return linkInfo.linkName == value;
	}
}

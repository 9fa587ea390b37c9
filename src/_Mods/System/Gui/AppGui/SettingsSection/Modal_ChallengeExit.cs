/*
 * Defines and runs a challenge-exit dialog whose definition carries three callbacks, for shop, buy
 * time and exit; the definition also turns off closing by an outside tap. Each button hides the
 * dialog first and then invokes its callback if one was given. Cancel only hides.
 */
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons;
using UnityEngine;

public class ChallengeExitDefinition : ModalDialogDefinition
{
	public readonly System.Action OnShopClicked;
	public readonly System.Action OnTimeClicked;
	public readonly System.Action OnExitClicked;

	public ChallengeExitDefinition(System.Action onShopClicked, System.Action onTimeClicked, System.Action onExitClicked)
		: base("ModalChallengeExit")
	{
		OnShopClicked = onShopClicked;
		OnTimeClicked = onTimeClicked;
		OnExitClicked = onExitClicked;
		SetExternalTapClose(false);
	}
}

public class Modal_ChallengeExit : MonoBehaviour, IModalDialog
{
	private ChallengeExitDefinition _definition;

	public void InitFromDefinition(ModalDialogDefinition definition)
	{
		_definition = definition as ChallengeExitDefinition;
	}

	public void OnShopClicked()
	{
		Hide();
		_definition.OnShopClicked?.Invoke();
	}

	public void OnBuyTimeClicked()
	{
		Hide();
		_definition.OnTimeClicked?.Invoke();
	}

	public void OnExitAnywayClicked()
	{
		Hide();
		_definition.OnExitClicked?.Invoke();
	}

	public void OnCancelClicked()
	{
		Hide();
	}

	private void Hide()
	{
		// Without a transition component the dialog is simply deactivated.
		Component_NGUI_UITransition component_NGUI_UITransition = GetComponent<Component_NGUI_UITransition>();
		if (component_NGUI_UITransition != null)
		{
			component_NGUI_UITransition.Hide();
		}
		else
		{
			base.gameObject.SetActive(value: false);
		}
	}
}

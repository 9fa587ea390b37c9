using System;
using UnityEngine;

/// <summary>
/// What PopupManager needs to show a popup: the prefab to load, and the options and callbacks its dialog component reads
/// in InitFromDefinition. Subclasses add their dialog's own data.
/// </summary>
[Serializable]
public class ModalDialogDefinition
{
	public string PrefabName;
	public bool CloseWithExternalTap = true;
	public bool ObscureScreen = true;
	public bool Persist;

	[NonSerialized]
	public Action ConfirmCallback;
	[NonSerialized]
	public Action CloseCallback;

	protected ModalDialogDefinition(string prefabName)
	{
		PrefabName = prefabName;
	}

	public static ModalDialogDefinition Create(string prefabName)
	{
		return new ModalDialogDefinition(prefabName);
	}

	public ModalDialogDefinition SetCallbacks(Action confirmCallback, Action closeCallback = null)
	{
		ConfirmCallback = confirmCallback;
		CloseCallback = closeCallback;
		return this;
	}

	public ModalDialogDefinition SetExternalTapClose(bool value)
	{
		CloseWithExternalTap = value;
		return this;
	}

	public ModalDialogDefinition SetObscureScreen(bool value)
	{
		ObscureScreen = value;
		return this;
	}

	public ModalDialogDefinition SetPersist(bool value)
	{
		Persist = value;
		return this;
	}

	public class Presets
	{
		public static ModalDialogDefinition PurchaseConfirmation(
			string headerText,
			string bodyText,
			CurrencyID currencyType,
			int cost,
			bool externalTapClose,
			MatchObjectDefinition focalObject,
			bool showSpinningRaysForFocalObject,
			Action confirmCallback,
			Action cancelCallback)
		{
			return new ModalConfirmPurchaseDefinition(headerText, bodyText, currencyType, cost, true, externalTapClose,
				focalObject, showSpinningRaysForFocalObject, confirmCallback, cancelCallback);
		}
	}
}

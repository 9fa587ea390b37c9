// The prefab names of popups that definitions and PopupManager.RemoveFromQueue share.
public static class GameState_ModalDialog
{
	public const string ModalUpgradeConfirm = "ModalUpgradeConfirm";
	public const string ModalDialog_VictoryChestRoom_PurchaseConfirmation = "ModalDialog_VictoryChestRoom_PurchaseConfirmation";
	public const string ModalDialog_LiveEvent_Upsell = "ModalDialog_LiveEvent_Upsell";
	public const string ModalDialog_LiveEvent_DoubleItems = "ModalDialog_LiveEvent_DoubleItems";
}

/// <summary>
/// Carries an event's save data to its end-of-event popup; the Type chooses whether the base
/// definition opens the upsell modal or the double-items modal.
/// </summary>
public class EventRewardPopupDefinition : ModalDialogDefinition {
    public enum Type {
        UPSELL,
        DOUBLE_REWARD
    }
    
    public SaveData_Event EventSave;
    public EventRewardPopupDefinition(Type type, SaveData_Event eventSave) : base(
        type == Type.UPSELL
            ? GameState_ModalDialog.ModalDialog_LiveEvent_Upsell
            : GameState_ModalDialog.ModalDialog_LiveEvent_DoubleItems) {
        EventSave = eventSave;
    }
}

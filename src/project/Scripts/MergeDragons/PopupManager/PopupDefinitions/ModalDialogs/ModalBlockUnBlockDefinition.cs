using System;

public class ModalBlockUnBlockDefinition : ModalDialogDefinition
{
    public readonly bool isBlockAction;
    public readonly GGUserModel friend;
    public readonly Action onAction;
    public ModalBlockUnBlockDefinition(bool isBlockAction, GGUserModel friend, Action onAction) : base("Modal_BlockUnBlock")
    {
        this.isBlockAction = isBlockAction;
        this.friend = friend;
        this.onAction = onAction;
    }
}

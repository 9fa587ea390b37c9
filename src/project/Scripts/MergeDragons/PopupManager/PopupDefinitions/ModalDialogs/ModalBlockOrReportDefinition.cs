using System;

public class ModalBlockOrReportDefinition : ModalDialogDefinition
{
    public readonly GGUserModel friend;
    public readonly Action onBlockAction;
    public ModalBlockOrReportDefinition(GGUserModel friend, Action onBlockAction) : base("Modal_BlockOrReport")
    {
        this.friend = friend;
        this.onBlockAction = onBlockAction;
    }
}

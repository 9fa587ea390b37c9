public class ModalReportDefinition : ModalDialogDefinition
{
    public readonly GGUserModel friend;
    public ModalReportDefinition(GGUserModel friend) : base("Modal_Report")
    {
        this.friend = friend;
    }
}

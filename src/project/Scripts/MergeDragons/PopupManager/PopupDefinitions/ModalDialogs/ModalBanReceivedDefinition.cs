using BrataRen.Framework.Services.Instogram;

public class ModalBanReceivedDefinition : ModalDialogDefinition
{
    public readonly UserStateData userStateData;
    
    public ModalBanReceivedDefinition(UserStateData userStateData) : base("Modal_BanReceived")
    {
        this.userStateData = userStateData;
    }
}

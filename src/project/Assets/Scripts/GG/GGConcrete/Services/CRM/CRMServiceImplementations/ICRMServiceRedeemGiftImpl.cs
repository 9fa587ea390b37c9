using System.Collections.Generic;

namespace BrataRen.Framework.Services.CRMService
{
    /// <summary>
    /// Completes the redeem of the gifts the CRM backend holds for the player.
    /// </summary>
    public interface ICRMServiceRedeemGiftImpl
    {
        bool CompleteRedeem(List<RedeemGiftData> i_redeemedGifts);
    }
}

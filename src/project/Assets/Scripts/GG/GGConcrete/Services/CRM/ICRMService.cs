using System;
using BrataRen.Framework.Services;

namespace BrataRen.Framework.Logger
{
    /// <summary>
    /// CRM promo codes and gifts.
    /// </summary>
    public interface ICRMService : IService
    {
        void RedeemPromoCode(string i_code, Action i_onSuccess, Action i_onFail);

        void RedeemGift(Action i_onSuccess, Action i_onFail);

        void SetUserAttributesEnabled(bool i_enabled);
    }
}

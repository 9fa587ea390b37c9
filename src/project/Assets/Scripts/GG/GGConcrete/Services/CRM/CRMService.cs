using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.CRMService;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.User;
using GameSparks.Api.Requests;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrataRen.Framework.ServiceUtils
{
    /// <summary>
    /// Redeems CRM promo codes and gifts: the CRM backend (a GameSparks event) tells what a code or gift carries,
    /// the redeem implementations of the "ctx/crmservice" context credit it, then the backend is told it is done.
    /// </summary>
    public class CRMService : AbstractService, ICRMService
    {
        private const string CONTEXT_KEY = "ctx/crmservice";

        [ServiceDependency(typeof(IUserService))]
        private IUserService userService;

        private Dictionary<string, ICRMServiceRedeemCodeImpl> redeemCodeImpls;
        private ICRMServiceRedeemGiftImpl redeemGiftImpl;
        private string crmAppID;
        private Dictionary<string, Func<object>> payload;
        private bool userAttributesEnabled;

        public CRMService() : base(null) { }

        public void Awake()
        {
            var context = Context.Context.GetInstance();
            redeemCodeImpls = context.GetData(CONTEXT_KEY, "redeemcodeimpl") as Dictionary<string, ICRMServiceRedeemCodeImpl> ?? new Dictionary<string, ICRMServiceRedeemCodeImpl>();
            redeemGiftImpl = context.GetData(CONTEXT_KEY, "redeemgiftimpl") as ICRMServiceRedeemGiftImpl;
            crmAppID = context.GetData(CONTEXT_KEY, "zyngaappid") as string;
            payload = context.GetData(CONTEXT_KEY, "payload") as Dictionary<string, Func<object>> ?? new Dictionary<string, Func<object>>();
        }

        public void Start() { }

        public void Destroy() { }

        public void SetUserAttributesEnabled(bool i_enabled)
        {
            userAttributesEnabled = i_enabled;
        }

        public void RedeemPromoCode(string i_code, Action i_onSuccess, Action i_onFail)
        {
            var attributes = new Dictionary<string, string> { { "code", i_code } };
            send("crmRedeemCode", attributes, data =>
            {
                RedeemedCodeData codeData = data.ToObject<RedeemedCodeData>();
                ICRMServiceRedeemCodeImpl impl = codeData == null ? null : findRedeemCodeImpl(codeData.Product);
                if (impl == null || !impl.CompleteRedeem(codeData))
                {
                    des.Info("Promo code " + i_code + " was not redeemed.");
                    i_onFail?.Invoke();
                    return;
                }

                send("crmCompleteRedeemCode", attributes, done => { }, null);
                i_onSuccess?.Invoke();
            }, i_onFail);
        }

        public void RedeemGift(Action i_onSuccess, Action i_onFail)
        {
            send("crmGetGifts", new Dictionary<string, string>(), data =>
            {
                List<RedeemGiftData> gifts = data["gifts"]?.ToObject<List<RedeemGiftData>>();
                if (gifts == null || gifts.Count == 0 || redeemGiftImpl == null || !redeemGiftImpl.CompleteRedeem(gifts))
                {
                    i_onFail?.Invoke();
                    return;
                }

                var giftIDs = new Dictionary<string, string> { { "giftIDs", JsonConvert.SerializeObject(gifts.Select(g => g.ID).ToList()) } };
                send("crmCompleteRedeemGifts", giftIDs, done => { }, null);
                i_onSuccess?.Invoke();
            }, i_onFail);
        }

        private ICRMServiceRedeemCodeImpl findRedeemCodeImpl(string i_product)
        {
            if (!string.IsNullOrEmpty(i_product) && redeemCodeImpls.TryGetValue(i_product, out ICRMServiceRedeemCodeImpl impl))
            {
                return impl;
            }

            return redeemCodeImpls.Values.FirstOrDefault(i => i.GetProductType() == i_product);
        }

        private void send(string i_eventKey, Dictionary<string, string> i_attributes, Action<JObject> i_onData, Action i_onFail)
        {
            var request = new LogEventRequest()
                .SetEventKey(i_eventKey)
                .SetEventAttribute("appID", crmAppID)
                .SetEventAttribute("userID", userService.GetUserID())
                .SetEventAttribute("serverAttributes", userAttributesEnabled.ToString())
                .SetEventAttribute("payload", JsonConvert.SerializeObject(payload.ToDictionary(p => p.Key, p => p.Value?.Invoke())));
            foreach (var attribute in i_attributes)
            {
                request = request.SetEventAttribute(attribute.Key, attribute.Value);
            }

            request.Send(response =>
            {
                if (response.HasErrors)
                {
                    des.Info(i_eventKey + " failed: " + response.Errors.JSON);
                    i_onFail?.Invoke();
                    return;
                }

                try
                {
                    i_onData(JObject.Parse(response.ScriptData.GetGSData("result").GetGSData("data").JSON));
                }
                catch (Exception e)
                {
                    des.Info(i_eventKey + " answered an unreadable result: " + e.Message);
                    i_onFail?.Invoke();
                }
            });
        }
    }
}

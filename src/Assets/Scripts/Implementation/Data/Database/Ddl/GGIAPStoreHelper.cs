using System.Collections.Generic;
using BrataRen.Framework.Context;
using BrataRen.VelteNor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Store helpers: which catalog entries are on sale for this player, and reading a Unity IAP receipt.
/// </summary>
public static class GGIAPStoreHelper
{
    // An untagged entry is always sold; a tagged one when it carries the store tag of the player's A/B test ("default" outside a test).
    public static bool IsValidTag(List<string> tags)
    {
        if (tags == null || tags.Count == 0)
            return true;

        string activeTag = Context.GetInstance().GetData(MDConsts.SETTINGS__CONTEXT_KEY, MDConsts.IAP_AB_TEST_DATA_KEY) as string;
        return tags.Contains(string.IsNullOrEmpty(activeTag) ? MDConsts.TAG_FIELD_DEFAULT : activeTag);
    }

    // Null when the receipt is empty or not a Unity IAP receipt.
    public static UnityReceiptObject ResolveUnityReceiptObject(string receipt)
    {
        if (string.IsNullOrEmpty(receipt))
            return null;

        try
        {
            UnityReceiptObject result = JsonConvert.DeserializeObject<UnityReceiptObject>(receipt);
            if (result != null && result.Store == "GooglePlay" && !string.IsNullOrEmpty(result.Payload))
            {
                JObject payload = JObject.Parse(result.Payload);
                result.androidReceipt = new UnityReceiptObject.AndroidReceipt
                {
                    Signature = (string)payload["signature"],
                    jsonObject = payload["json"] != null ? JsonConvert.DeserializeObject<UnityReceiptObject.PurchaseData>((string)payload["json"]) : null
                };
            }
            return result;
        }
        catch (JsonException)
        {
            return null;
        }
    }
}

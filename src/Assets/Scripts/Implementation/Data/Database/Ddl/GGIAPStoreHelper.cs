using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Store helpers: which catalog entries this build's store sells, and reading a Unity IAP receipt.
/// </summary>
public static class GGIAPStoreHelper
{
#if UNITY_ANDROID
    private const string k_storeTag = "android";
#else
    private const string k_storeTag = "ios";
#endif

    // An entry without tags is sold everywhere; a tagged one only in the stores it names.
    public static bool IsValidTag(List<string> tags)
    {
        if (tags == null || tags.Count == 0)
            return true;

        foreach (string tag in tags)
        {
            if (string.Equals(tag.Trim(), k_storeTag, System.StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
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

// Stand-in for UnityEngine.Purchasing.MiniJson (Unity IAP's JSON helper): hands on to the SRF.Json stand-in.
namespace UnityEngine.Purchasing
{
    public static class MiniJson
    {
        public static string JsonEncode(object json) { return SRF.Json.Serialize(json); }
    }
}

// Stand-in for HSMiniJSON.Json (Helpshift's MiniJSON): hands on to the SRF.Json stand-in.
namespace HSMiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj) { return SRF.Json.Serialize(obj); }
    }
}

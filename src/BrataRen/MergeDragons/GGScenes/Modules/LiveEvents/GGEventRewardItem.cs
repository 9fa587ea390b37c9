/*
 * One reward entry read from event JSON, used for offer items and final mission rewards; Amount is
 * 1 when the data leaves it out.
 */
using Newtonsoft.Json;

namespace BrataRen.MergeDragons {
    [System.Serializable]
    [JsonObject]
    public class GGEventRewardItem {
        public string PrefabName;
        public bool ShowLevel;
        public bool IsUnique;
        public int Amount = 1;
        public bool isInCamp;
        public bool isInEventLevel;

        public bool IsEventCurrency()
        {
            // An exact, case-sensitive match on the prefab name, as in IsSoftCurrency.
            return PrefabName == "EventCurrency";
        }
        
        public bool IsSoftCurrency()
        {
            return PrefabName == "SoftCurrency";
        }
    }
}

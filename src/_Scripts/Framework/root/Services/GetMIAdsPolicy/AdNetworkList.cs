/*
 * Pairs a caller-supplied list of local ad network names with two fixed, static lists of partner
 * network names. The class is marked Serializable and exposes all three lists as public fields.
 * Equality looks only at the local list and ignores order.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace BrataRen.Framework.Services.DataPolicy
{

    [Serializable]
    public class AdNetworkList
    {
        
        private static readonly List<string> partnerList = new List<string>()
        {
            "adcolony",
            "admob",
            "aerserv",
            "applovin",
            "baidu",
            "chartboost",
            "conversant",
            "doubleclick",
            "fyber",
            "inmobi",
            "ironsource",
            "mopub",
            "oath",
            "salesforce",
            "smaato",
            "tapjoy",
            "unity",
            "vungle",
            "yeahmobi"
        };

        private static readonly List<string> mopubPartnerList = new List<string>()
        {
            "adcolony",
            "applovin",
            "chartboost",
            "conversant",
            "facebook",
            "flurry",
            "ironsource",
            "lifestreet",
            "mobfox",
            "mobilecore",
            "onemobile",
            "tapjoy",
            "unity",
            "vungle"
        };

        public List<string> localNetworkList;
        public List<string> partnerNetworkList;
        public List<string> mopubPartnerNetworkList;

        public AdNetworkList(List<string> localNetworkList)
        {
            this.localNetworkList = localNetworkList;
            // Both partner fields point to the static lists, so a change made through any instance
            // shows in every instance.
            this.partnerNetworkList = partnerList;
            this.mopubPartnerNetworkList = mopubPartnerList;
        }

        public override bool Equals(Object obj)
        {
            if ((obj == null) || !(obj is AdNetworkList))
            {
                return false;
            }
            AdNetworkList localAdNetworkList = (AdNetworkList)obj;
            // Both local lists must be non-null, or this throws NullReferenceException.
            if (this.localNetworkList.Count != localAdNetworkList.localNetworkList.Count)
                return false;

            // Each entry must appear in the other list. With duplicates the result depends on
            // direction: ["a","a"] equals ["a","b"], but ["a","b"] does not equal ["a","a"].
            return this.localNetworkList.All(localAdNetworkList.localNetworkList.Contains);
        }
    }
}

/*
 * Holds the string IDs of the CRM premium-land offers in five groups, plus plain offer identifiers
 * and HUD prefab names. IsPremiumLand tells whether an ID belongs to any premium-land group by
 * scanning the five lists in turn.
 */
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    public static class CRMOfferConstants
    {
        /// <summary>
        /// The public lists can name the private constants declared further down because const
        /// values are fixed at compile time and do not depend on initialization order.
        /// </summary>
        public static readonly List<string> OFFER_PL_1 = new List<string>()
        {
            OFFER_PL_1_ONE,
            OFFER_PL_1_TWO,
            OFFER_PL_1_THREE,
            OFFER_PL_1_FOUR
        };

        public static readonly List<string> OFFER_PL_2 = new List<string>()
        {
            OFFER_PL_2_ONE,
            OFFER_PL_2_TWO,
            OFFER_PL_2_THREE
        };

        public static readonly List<string> OFFER_PL_3 = new List<string>()
        {
            OFFER_PL_3_ONE,
            OFFER_PL_3_TWO,
            OFFER_PL_3_THREE,
            OFFER_PL_3_FOUR
        };

        public static readonly List<string> OFFER_PL_1AND2 = new List<string>()
        {
            OFFER_PL_1AND2_ONE,
            OFFER_PL_1AND2_TWO,
            OFFER_PL_1AND2_THREE,
            OFFER_PL_1AND2_FOUR,
            OFFER_PL_1AND2_FIVE
        };

        public static readonly List<string> OFFER_PL_2AND3 = new List<string>()
        {
            OFFER_PL_2AND3_ONE,
            OFFER_PL_2AND3_TWO,
            OFFER_PL_2AND3_THREE,
            OFFER_PL_2AND3_FOUR,
            OFFER_PL_2AND3_FIVE
        };

        /// <summary>
        /// None of these identifiers appears in a premium-land list, so IsPremiumLand returns false
        /// for them.
        /// </summary>
        public const string DRAGON_POWER_OFFER = "dragon_power_offer";
        public const string LEVEL_OFFER = "level_offer";
        public const string LOYALTY_OFFER = "loyalty_offer";
        public const string WELCOME_BACK_OFFER = "welcome_back_offer";
        public const string CAMP_ENTRY_OFFER = "camp_entry_offer";

        public const string PREMIUM_LAND_HUD_BUTTON_PREFAB = "New_Land_Offer_Button";
        public const string NEW_OFFER_HUD_BUTTON_PREFAB = "New_Offer_Button";

        public const string PREMIUM_LAND_HUD_ICON_PREFAB = "New_Premium_Land_icon";
        public const string NEW_OFFER_HUD_ICON_PREFAB = "NewCrmOffer_icon";

        private const string OFFER_PL_1_ONE = "crm_premium_land_offer_1_one";
        private const string OFFER_PL_1_TWO = "crm_premium_land_offer_1_two";
        private const string OFFER_PL_1_THREE = "crm_premium_land_offer_1_three";
        private const string OFFER_PL_1_FOUR = "crm_premium_land_offer_1_four";

        private const string OFFER_PL_2_ONE = "crm_premium_land_offer_2_one";
        private const string OFFER_PL_2_TWO = "crm_premium_land_offer_2_two";
        private const string OFFER_PL_2_THREE = "crm_premium_land_offer_2_three";

        private const string OFFER_PL_3_ONE = "crm_premium_land_offer_3_one";
        private const string OFFER_PL_3_TWO = "crm_premium_land_offer_3_two";
        private const string OFFER_PL_3_THREE = "crm_premium_land_offer_3_three";
        private const string OFFER_PL_3_FOUR = "crm_premium_land_offer_3_four";

        private const string OFFER_PL_1AND2_ONE = "crm_premium_land_offer_1and2_one";
        private const string OFFER_PL_1AND2_TWO = "crm_premium_land_offer_1and2_two";
        private const string OFFER_PL_1AND2_THREE = "crm_premium_land_offer_1and2_three";
        private const string OFFER_PL_1AND2_FOUR = "crm_premium_land_offer_1and2_four";
        private const string OFFER_PL_1AND2_FIVE = "crm_premium_land_offer_1and2_five";

        private const string OFFER_PL_2AND3_ONE = "crm_premium_land_offer_2and3_one";
        private const string OFFER_PL_2AND3_TWO = "crm_premium_land_offer_2and3_two";
        private const string OFFER_PL_2AND3_THREE = "crm_premium_land_offer_2and3_three";
        private const string OFFER_PL_2AND3_FOUR = "crm_premium_land_offer_2and3_four";
        private const string OFFER_PL_2AND3_FIVE = "crm_premium_land_offer_2and3_five";

        /// <summary>
        /// This must stay below the five lists. Static readonly fields initialize in textual order,
        /// so placing it above them would fill it with null entries.
        /// </summary>
        private static readonly List<List<string>> PREMIUM_LAND_OFFERS = new List<List<string>>()
        {
            OFFER_PL_1,
            OFFER_PL_2,
            OFFER_PL_3,
            OFFER_PL_1AND2,
            OFFER_PL_2AND3,
        };

        /// <summary>
        /// Makes an exact, case-sensitive match against the 21 IDs across the five lists; a null or
        /// unknown ID returns false. Example: "crm_premium_land_offer_2and3_four" is found in
        /// OFFER_PL_2AND3 and returns true, while "level_offer" matches no list.
        /// </summary>
        public static bool IsPremiumLand(string id)
        {
            foreach (List<string> plOffer in PREMIUM_LAND_OFFERS)
            {
                if (plOffer.Contains(id))
                {
                    return true;
                }
            }

            return false;
        }
    }
}

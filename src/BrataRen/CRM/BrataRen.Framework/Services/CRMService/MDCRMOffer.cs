using System;
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// A CRM offer as the game keeps it: what the CRM assigned, plus when it was shown and its timer (saved as JSON).
    /// </summary>
    public class MDCRMOffer
    {
        // For loading saved offers.
        public MDCRMOffer() { }

        public MDCRMOffer(CRMOffer crmOffer)
        {
            Id = crmOffer.Id;
            Name = crmOffer.Name;
            Description = crmOffer.Description;
            OfferType = crmOffer.OfferType;
            BundleId = crmOffer.BundleId;
            Currency = crmOffer.Currency;
            Price = crmOffer.Price;
            Savings = crmOffer.Savings;
            IsGemPurchase = crmOffer.IsGemPurchase;
            IsOneTime = crmOffer.IsOneTime;
            Duration = TimeSpan.FromSeconds(crmOffer.DurationSeconds);
            CooldownAfterPrevious = TimeSpan.FromSeconds(crmOffer.CooldownSeconds);
            ShowCount = crmOffer.ShowCount;
            ImageLink = crmOffer.ImageLink;
            OfferedItems = crmOffer.OfferedItems ?? new List<OfferItem>();
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string OfferType { get; set; }
        public string BundleId { get; set; }
        public string Currency { get; set; }
        public int Price { get; set; }
        public float Savings { get; set; }
        public bool IsGemPurchase { get; set; }
        public bool IsOneTime { get; set; }
        public TimeSpan Duration { get; set; }
        public TimeSpan CooldownAfterPrevious { get; set; }
        // How many times the offer may be shown to the player.
        public int ShowCount { get; set; }
        public string ImageLink { get; set; }
        public List<OfferItem> OfferedItems { get; set; }

        public bool HasImage { get { return !string.IsNullOrEmpty(ImageLink); } }

        public string TimerId { get; set; }
        public DateTime StartDate { get; set; }
        public double RemainingTime { get; set; }
        public bool IsShowed { get; set; }
        public string LocalizedPrice { get; set; }

        public string GetLocalizedName()
        {
            return Localize(Name);
        }

        public string GetLocalizedDescription()
        {
            return Localize(Description);
        }

        // The CRM sends localisation keys; a key with no translation shows as sent.
        private static string Localize(string key)
        {
            if (string.IsNullOrEmpty(key)) return string.Empty;
            string text = I2.Loc.ScriptLocalization.Get(key);
            return string.IsNullOrEmpty(text) ? key : text;
        }
    }
}

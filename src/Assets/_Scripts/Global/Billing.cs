using System;
using System.Collections.Generic;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Services.Verification;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The game's purchases over Unity IAP: the products of the catalog, buying one, restoring.
/// The store stand-in answers a purchase unpaid (it fails) unless a test's own call has it answer paid; a restore finds nothing.
/// A paid purchase is only granted once the receipt server verifies its receipt (ProcessPurchase).
/// </summary>
public class Billing
{
    public const string k_codeSuccess = "success";
    public const string k_codeFailed = "failed";
    public const string k_codeNotReady = "not_ready";

    // The products the store knows (Unity IAP's product collection).
    public class StoreProducts
    {
        public Product[] all;
    }

    public static Billing Instance { get; private set; }
    public static bool Ready { get; private set; }
    public static StoreProducts RemoteStoreProducts { get; private set; }
    public static event Action OnReady;

    // The purchase in progress: its product and the name of the object to answer (SendMessage "PurchasesCallBack").
    private Product m_pendingProduct;
    private string m_pendingCaller;

    public static void Initialize()
    {
        if (Instance == null)
            Instance = new Billing();

        // The catalog's products, priced in US dollars as the catalog lists them.
        PremiumCurrencyPackDefinition.LoadDefinitions();
        List<Product> products = new List<Product>();
        foreach (PremiumCurrencyPackDefinition def in PremiumCurrencyPackDefinition.Definitions)
        {
            string storeId = Application.platform == RuntimePlatform.IPhonePlayer ? def.AppleProductID : def.GooglePlayProductID;
            products.Add(new Product(new ProductDefinition(def.UnityID, storeId, def.ProductType),
                                     new ProductMetadata("$" + def.Cost.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), def.UnityID, "USD", (decimal)def.Cost)));
        }
        RemoteStoreProducts = new StoreProducts { all = products.ToArray() };

        Ready = true;
        if (products.Count > 0)
            PremiumCurrencyPackDefinition.UpdateWithRemoteStoreData();
        if (OnReady != null)
            OnReady();
    }

    public void TryMakePurchase(PremiumCurrencyPackDefinition def)
    {
        TryMakePurchase(def, null);
    }

    public void TryMakePurchase(PremiumCurrencyPackDefinition def, string callerName)
    {
        if (!Ready || def == null)
        {
            Answer(callerName, k_codeNotReady);
            return;
        }

        m_pendingCaller = callerName;
        m_pendingProduct = FindProduct(def.UnityID);
        Debug.Log("Billing: purchase started for " + def.UnityID);

        // The store answers: paid, with a receipt, or declined.
        Product paid = Store.Purchase(m_pendingProduct);
        if (paid != null)
            ProcessPurchase(paid);
        else
            OnPurchaseFailed(m_pendingProduct, "PaymentDeclined");
    }

    // The store's answer for a paid purchase: the receipt server verifies its receipt; only then is what the pack holds given.
    public void ProcessPurchase(Product product)
    {
        IVerifier verifier = VerifierFactory.create(GGApp.PlatformStr, new CoroutineContollerImpl());
        IReceipt receipt = verifier.createReceiptFromDictionary(new Dictionary<string, string>
        {
            { "appId", GGApp.AppID }, { "bundleId", Application.identifier }, { "appVersion", Application.version },
            { "userId", LorraVex.GetUserService().GetUserID() }, { "productId", product.definition.storeSpecificId }, { "receipt", product.receipt }
        });
        verifier.Verify(receipt, (verified, error) =>
        {
            if (!verified)
            {
                OnPurchaseFailed(product, "receipt not verified: " + (error != null ? error.message : "no answer"));
                return;
            }

            string caller = m_pendingCaller;
            m_pendingProduct = null;
            m_pendingCaller = null;
            PremiumCurrencyPackDefinition def = PremiumCurrencyPackDefinition.DefinitionMap.ContainsKey(product.definition.id) ? PremiumCurrencyPackDefinition.DefinitionMap[product.definition.id] : null;
            if (def != null)
            {
                Award(def, product);
            }
            Answer(caller, k_codeSuccess);
        });
    }

    private static void Award(PremiumCurrencyPackDefinition def, Product product)
    {
        ShopSaveManager.HardCoinPurchaseMade(def);
        InnerMetrics.NumPurchasesMade++;

        if (def.IsCRMOffer)
        {
            MDCRMOffer offer = LorraVex.GetCRMOfferService().GetPendingPurchaseOffer();
            if (offer != null)
            {
                CRMOfferManager.Instance.OnPurchaseCRMOffer(offer);
                LorraVex.GetCRMOfferService().ExpireOffer(offer.Id);
                LorraVex.GetCRMOfferService().OnOfferPurchased(offer.Id);
            }
            LorraVex.GetCRMOfferService().SetPendingPurchaseOffer(null);
        }
        else if (def.IsEventOffer)
        {
            GGTimedEventOfferManager.OnPurchaseEventOffer(GGEventManager.GetCurrentEvent());
        }
        else if (def.IsSubscription)
        {
            DailyPass.NewDailyPassPurchased(def);
        }
        else
        {
            if (def.NumberOfGems > 0)
            {
                Currencies.Credit(CurrencyID.Premium, def.NumberOfGems, EnumEconEarnType.IAP, null, def, product);
                InnerMetrics.GemsPurchased += def.NumberOfGems;
            }
            BundleData bundle = def.BundleItems.Count > 0 ? LorraVex.GetBundleService().GetBundle(def.UnityID) : null;
            if (bundle != null)
                BrataRen.MergeDragons.Components.Modal_TimedBundle.AwardPremiumBundleContents(bundle);
        }

        ShopSaveManager.DidPurchasePremiumLand |= def.IsPremiumLand;
        if (def.IsPremiumLand && InLevel_UIEventHandler.Exists)
            InLevel_UIEventHandler.Instance.CompletePremiumLandPurchase();
        ShopSaveManager.DidPurchasePremiumLand2 |= def.IsPremiumLand2;
        ShopSaveManager.DidPurchasePremiumLand3 |= def.IsPremiumLand3;
        ShopSaveManager.DidPurchaseStarterPack |= def.IsStarterPack;
        if (def.IsAlarmBonus)
            GGAlarmClockManager.OnAlarmPurchased(def.UnityID);

        GGAnalyticsHelper.SendRevenueEvent(def, product);
        GGSaveLoad.SaveEssentials();
    }

    private void OnPurchaseFailed(Product product, string reason)
    {
        Debug.Log("Billing: purchase failed for " + (product != null ? product.definition.id : "unknown product") + ": " + reason);
        string caller = m_pendingCaller;
        m_pendingProduct = null;
        m_pendingCaller = null;
        if (LorraVex.GetCRMOfferService().GetPendingPurchaseOffer() != null)
            LorraVex.GetCRMOfferService().SetPendingPurchaseOffer(null);
        Answer(caller, k_codeFailed);
    }

    // A caller relays the answer here: tell the player what became of the purchase.
    public void PurchasesCallBack(string code)
    {
        if (code == k_codeSuccess)
        {
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_PremiumPurchased);
            return;
        }

        string title = code == k_codeNotReady ? I2.Loc.ScriptLocalization.Script.Dialog_Purchase_Incomplete_Title : I2.Loc.ScriptLocalization.Script.Dialog_Purchase_Fail_Title;
        string body = code == k_codeNotReady ? I2.Loc.ScriptLocalization.Script.Dialog_Purchase_Error : I2.Loc.ScriptLocalization.Script.Dialog_Purchase_Fail_Body;
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(title, body), PopupAdditionMode.STACK);
    }

    // The store has no purchases to give back.
    public void RestorePurchases(Action<bool> callback)
    {
        Debug.Log("Billing: restore purchases: the store is not reachable.");
        if (callback != null)
            callback(false);
    }

    private static Product FindProduct(string id)
    {
        if (RemoteStoreProducts != null)
            foreach (Product p in RemoteStoreProducts.all)
                if (p.definition.id == id)
                    return p;
        return null;
    }

    private static void Answer(string callerName, string code)
    {
        GameObject caller = string.IsNullOrEmpty(callerName) ? null : GameObject.Find(callerName);
        if (caller != null)
            caller.SendMessage("PurchasesCallBack", code);
        else
            Instance.PurchasesCallBack(code);
    }
}

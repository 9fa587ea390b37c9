/*
 * Handlers for the in-level menu buttons: each opens its shop, book or panel and sends an
 * analytics event. Store events report "map" on the world map and "in_game" elsewhere. The
 * exceptions are the chest shop, which reports "event" in event levels, and the gacha and timed
 * offer, which always report "event". Two handlers also send a numeric message to the Android
 * side, and the three booster handlers only log an error.
 */
using UnityEngine;
using BrataRen.MergeDragons;

public class Component_UIButtonEventHandler : MonoBehaviour
{
	public void BuildButton_Pressed()
	{
		Component_NGUI_BuildMenu.BuildMenuButtonPressed();
        GGAnalyticsHelper.SendStoreFunnelEvent("build_shop", "storeOpen", null, -1L, Game.GameState != GameStateID.WorldMap ? "in_game" : "map");
    }

	public void ShopButton_Pressed()
	{
		Component_NGUI_ShopMenu.ShopMenuButtonPressed(ShopButtonID.ChestShop);
		string storeNameParameter = Game.GameState != GameStateID.WorldMap ? "in_game" : "map";
		// Checked after the game-state test, so an event level overrides both "map" and "in_game".
		if (Game.Instance.CurrentLevel.Data.IsEventLevel)
            storeNameParameter = "event";
        GGAnalyticsHelper.SendStoreFunnelEvent("shop", "storeOpen", null, -1L, storeNameParameter);
	}

	public void EggShopButton_Pressed()
	{
		Component_NGUI_ShopMenu.ShopMenuButtonPressed(ShopButtonID.EggShop);
        GGAnalyticsHelper.SendStoreFunnelEvent("egg_shop", "storeOpen", null, -1L, Game.GameState != GameStateID.WorldMap ? "in_game" : "map");
    }

	public void EggBankButton_Pressed()
	{
        BrataRen.MergeDragons.GGAnalyticsHelper.SendUIEvent("InGame", "EggBank");
        Singleton<InLevel_UIEventHandler>.Instance.ShowEggBank();
	}

	public void DragonBookButton_Pressed()
	{
		gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg","130");

		BrataRen.MergeDragons.GGAnalyticsHelper.SendUIEvent("InGame", "DragonBook");
		Singleton<InLevel_UIEventHandler>.Instance.ShowDragonBook();
	}

	public void GachaButton_Pressed()
	{
		Debug.Log("Gacha button pressed");
		GGAnalyticsHelper.SendStoreFunnelEvent("gacha", "storeOpen", null, -1L, "event");
		Singleton<InLevel_UIEventHandler>.Instance.OpenGacha();
	}

    public void Land2TimedOffer_Pressed()
    {
        GGAnalyticsHelper.SendStoreFunnelEvent("premium_land_2c", "premium_land_2c", null, -1L, "event");
        // Passes true only when total dragon power exceeds 4; for example, a power of 5 passes
        // true and 4 passes false.
        Singleton<InLevel_UIEventHandler>.Instance.ShowPremiumLand2TimedOffer(DrawnObject.TotalDragonPower > 4);
    }

	public void UberShop_Buton_Pressed()
	{
		gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg","128");

		Singleton<InLevel_UIEventHandler>.Instance.ShowUberShop();
	}

	public void BoosterShovel_Pressed()
	{
		Debug.LogError("Competition events are deprecated!");
	}

	public void BoosterBomb_Pressed()
	{
		Debug.LogError("Competition events are deprecated!");
	}

	public void BoosterSwapper_Pressed()
	{
		Debug.LogError("Competition events are deprecated!");
	}
}

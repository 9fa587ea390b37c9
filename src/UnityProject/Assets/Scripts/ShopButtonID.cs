/// <summary>
/// The buttons that open the shop.
/// </summary>
public enum ShopButtonID
{
	ChestShop,
	EggShop
}

// what a shop entry is paid with
public enum ShopPriceType
{
	GOLD,
	MONEY,
}

// how a shop entry is delivered: as goods (gold, items) or as a service
public enum ShopItemType
{
	GOLD,
	SERVICE,
}

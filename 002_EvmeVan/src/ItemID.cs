// names are saved ("GOLD:123"): keep them
public enum ItemID
{
	GOLD,
	FRUIT,
	FORK,
	SHUFFLE,
	K_BUG,
	G_PLANT,
	CONVERTER,
	FP_ENTRY,
	/// <summary>
	/// FP_EXENTRY: sparks, from the golden alien and the free spark entry.
	/// </summary>
	FP_EXENTRY,
}

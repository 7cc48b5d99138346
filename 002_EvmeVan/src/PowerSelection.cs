// NONE is 0; ActivePowerSelection01..04 stay contiguous
public enum PowerSelection
{
	NONE = 0,
	/// <summary>
	/// An alias of NONE, so the numbering carries on from 1: PowerSelection01 is 1 and
	/// ActivePowerSelection01 is 9.
	/// </summary>
	ActivePowerSelection00 = NONE,
	PowerSelection01,
	PowerSelection02,
	PowerSelection03,
	PowerSelection04,
	PowerSelection05,
	PowerSelection06,
	PowerSelection07,
	PowerSelection08,
	ActivePowerSelection01,
	ActivePowerSelection02,
	ActivePowerSelection03,
	ActivePowerSelection04,
}

/// <summary>
/// Named indices into StringTable. OK and POP_OK share 49 and read the same string; the numbers are
/// not contiguous, so each must match its table entry.
/// </summary>
public static class StringTableKey
{
	public const int ACHIEVEMENTS = 0;
	public const int ALIEN_COLLECTION_TITLE = 1;
	public const int CREDITS = 2;
	public const int LEADERBOARDS = 3;
	public const int OK_BACK_MAIN = 4;
	public const int RESTORE = 5;
	public const int HIGHSCORES = 6;
	public const int HIGHSCORE_NORMAL = 7;
	public const int HIGHSCORE_FASTPACE = 8;
	public const int GPLUS = 9;
	public const int GPLUS_CONNECT = 10;
	public const int GPLUS_DISCONNECT = 11;
	public const int SUPREME_ORGANIZATION_WORKING = 12;
	public const int NONEVOLVE_ALIEN_DESC = 13;
	public const int POP_ALIEN_REWARD = 14;
	public const int OK = 49;
	public const int POP_OK = 49;
	public const int POP_MAXALIEN_LEVEL = 83;
	public const int CHANGE_LANG = 257;
}

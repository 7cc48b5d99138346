// Stand-in for Google Play Games (GooglePlayGames): the Social platform of Play Games, with saved games kept in memory.
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : Local
	{
		static PlayGamesPlatform s_instance;

		public static bool DebugLogEnabled { get; set; }
		public static PlayGamesPlatform Instance { get { return s_instance ?? (s_instance = new PlayGamesPlatform()); } }
		public ISavedGameClient SavedGame { get; } = new MemorySavedGameClient();

		public static void InitializeInstance(PlayGamesClientConfiguration _config)
		{
			s_instance = new PlayGamesPlatform();
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		/// <summary>
		/// Empty in this stub; the real platform opens the Play Games leaderboard screen for that
		/// id.
		/// </summary>
		public void ShowLeaderboardUI(string _id) {}

		public void SignOut()
		{
			m_user.authenticated = false;
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum DataSource
	{
		ReadCacheOrNetwork
	}

	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public Builder EnableSavedGames() { return this; }
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}

// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): nobody is signed in unless a test sets Social.signInAccepted.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		// Harness: what the next sign-in answers, and who is then signed in.
		public static bool signInAccepted;
		public static string userId = "test-player";
		public static string userName = "Test Player";

		public static ISocialPlatform Active { get; set; } = new Local();
		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
		public static void ReportScore(long _score, string _board, Action<bool> _callback) { Active.ReportScore(_score, _board, _callback); }
		public static void ReportProgress(string _id, double _progress, Action<bool> _callback) { Active.ReportProgress(_id, _progress, _callback); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> _callback);
		bool authenticated { get; }
		string id { get; }
		string userName { get; }
	}

	public interface IAchievement
	{
		string id { get; }
		double percentCompleted { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long _score, string _board, Action<bool> _callback);
		void ReportProgress(string _id, double _progress, Action<bool> _callback);
		void LoadAchievements(Action<IAchievement[]> _callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	// The platform in use: keeps, while signed in, the last score per board and the progress per achievement.
	public class Local : ISocialPlatform
	{
		public readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		public readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
		internal readonly LocalUser m_user = new LocalUser();

		public ILocalUser localUser { get { return m_user; } }

		public void ReportScore(long _score, string _board, Action<bool> _callback)
		{
			if (m_user.authenticated)
				scores[_board] = _score;
			_callback(m_user.authenticated);
		}

		public void ReportProgress(string _id, double _progress, Action<bool> _callback)
		{
			if (m_user.authenticated)
				achievements[_id] = _progress;
			_callback(m_user.authenticated);
		}

		public void LoadAchievements(Action<IAchievement[]> _callback)
		{
			_callback(achievements.Select(a => (IAchievement)new Achievement { id = a.Key, percentCompleted = a.Value }).ToArray());
		}

		/// <summary>
		/// Both bodies are empty, so nothing is shown; Unity's Social.ShowAchievementsUI and
		/// ShowLeaderboardUI bring up the platform's own achievements and leaderboard screens.
		/// </summary>
		public void ShowAchievementsUI() {}
		public void ShowLeaderboardUI() {}
	}

	class LocalUser : ILocalUser
	{
		public bool authenticated { get; set; }
		public string id { get { return authenticated ? Social.userId : "0"; } }
		public string userName { get { return authenticated ? Social.userName : string.Empty; } }

		// The sign-in goes over the network: its answer arrives in a later frame.
		public void Authenticate(Action<bool> _callback)
		{
			EngineLoop.later(() =>
			{
				authenticated = Social.signInAccepted;
				_callback(authenticated);
			});
		}
	}

	class Achievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
	}
}

// Stand-in for Unity's Social API: the static Social class, the SocialPlatforms interfaces and a
// "not signed in" default platform that is active until a real one (Play Games) is activated.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
		string userName { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
	}

	public interface IScore
	{
		string leaderboardID { get; }
		string userID { get; }
		long value { get; }
		string formattedValue { get; }
		int rank { get; }
		DateTime date { get; }
	}

	public interface ILeaderboard
	{
		string id { get; set; }
		IScore localUserScore { get; }
		IScore[] scores { get; }
		void LoadScores(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
		void ShowAchievementsUI();
		ILeaderboard CreateLeaderboard();
		/// <summary>Fills the board (made by CreateLeaderboard) with its scores.</summary>
		void LoadScores(ILeaderboard board, Action<bool> callback);
	}

	/// <summary>A leaderboard whose LoadScores asks the platform that made it.</summary>
	internal class SocialLeaderboard : ILeaderboard
	{
		readonly ISocialPlatform platform;

		internal SocialLeaderboard(ISocialPlatform platform)
		{
			this.platform = platform;
			scores = new IScore[0];
		}

		public string id { get; set; }
		public IScore localUserScore { get; internal set; }
		public IScore[] scores { get; internal set; }

		public void LoadScores(Action<bool> callback)
		{
			platform.LoadScores(this, callback);
		}
	}

	/// <summary>The platform Social uses before any other is activated: nobody is signed in and
	/// every call fails.</summary>
	internal class NotSignedInPlatform : ISocialPlatform, ILocalUser
	{
		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get { return false; } }
		public string id { get { return string.Empty; } }
		public string userName { get { return string.Empty; } }

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Debug.Log("Social: ReportScore " + score + " to " + board + " failed, no platform active");
			if (callback != null) callback(false);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("Social: ReportProgress " + achievementID + " failed, no platform active");
			if (callback != null) callback(false);
		}

		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			if (callback != null) callback(new IUserProfile[0]);
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("Social: ShowAchievementsUI ignored, no platform active");
		}

		public ILeaderboard CreateLeaderboard()
		{
			return new SocialLeaderboard(this);
		}

		public void LoadScores(ILeaderboard board, Action<bool> callback)
		{
			if (callback != null) callback(false);
		}
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	/// <summary>Placeholder: the game only has a using of this namespace; Game Center itself is
	/// not stood in for (the build is Android).</summary>
	public class GameCenterPlatform
	{
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		static readonly ISocialPlatform notSignedIn = new NotSignedInPlatform();
		static ISocialPlatform active;

		/// <summary>The platform every Social call goes to; setting null goes back to the
		/// "not signed in" default.</summary>
		public static ISocialPlatform Active
		{
			get { return active ?? notSignedIn; }
			set { active = value; }
		}

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Active.ReportScore(score, board, callback);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Active.ReportProgress(achievementID, progress, callback);
		}

		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			Active.LoadUsers(userIDs, callback);
		}

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}

		public static ILeaderboard CreateLeaderboard()
		{
			return Active.CreateLeaderboard();
		}
	}
}

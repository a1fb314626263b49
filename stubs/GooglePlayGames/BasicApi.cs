// Stand-in for the Play Games plug-in: configuration, response status and leaderboard query types.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	/// <summary>Values above zero are successes, zero and below failures (the game's
	/// CommonTypesUtil.StatusIsSuccess relies on it).</summary>
	public enum ResponseStatus
	{
		Success = 1,
		SuccessWithStale = 2,
		InternalError = -1,
		NotAuthorized = -2,
		Timeout = -3,
	}

	public class PlayGamesClientConfiguration
	{
		internal bool savedGamesEnabled;

		public class Builder
		{
			bool savedGames;

			public Builder EnableSavedGames()
			{
				savedGames = true;
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();
				config.savedGamesEnabled = savedGames;
				return config;
			}
		}
	}

	public enum LeaderboardStart
	{
		TopScores = 1,
	}

	public enum LeaderboardCollection
	{
		Public = 1,
	}

	public enum LeaderboardTimeSpan
	{
		AllTime = 3,
	}

	public enum DataSource
	{
		ReadCacheOrNetwork = 0,
	}

	/// <summary>The result of PlayGamesPlatform.LoadScores.</summary>
	public class LeaderboardScoreData
	{
		/// <summary>The board from the top, ranked 1 = best.</summary>
		public IScore[] Scores { get; internal set; }

		/// <summary>The signed-in player's own entry (rank 0 and "0" when they have no score).</summary>
		public IScore PlayerScore { get; internal set; }

		/// <summary>False when the load failed: not signed in, or no leaderboard id.</summary>
		public bool Valid { get; internal set; }
	}
}

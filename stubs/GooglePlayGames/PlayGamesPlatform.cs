// Stand-in for the Play Games plug-in: the platform (sign-in, scores, achievements, users), run
// locally. The player is named by the PLAY_GAMES_PLAYER environment variable; data is kept in
// playgames.json in the persistent data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		/// <summary>Rows a Social leaderboard (CreateLeaderboard) loads from the top.</summary>
		const int SocialLeaderboardRows = 100;

		static PlayGamesPlatform instance;

		PlayGamesClientConfiguration configuration;
		readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
		readonly LocalSavedGameClient savedGameClient;

		PlayGamesPlatform(PlayGamesClientConfiguration config)
		{
			configuration = config ?? new PlayGamesClientConfiguration.Builder().Build();
			savedGameClient = new LocalSavedGameClient(this);
		}

		/// <summary>When true, read-only calls (loads, opens, reads) print a line as well.</summary>
		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null) instance = new PlayGamesPlatform(null);
				return instance;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			if (instance == null) instance = new PlayGamesPlatform(configuration);
			else instance.configuration = configuration ?? instance.configuration;
		}

		/// <summary>Makes Play Games the platform Social.* goes to.</summary>
		public static PlayGamesPlatform Activate()
		{
			UnityEngine.Social.Active = Instance;
			UnityEngine.Debug.Log("Play Games: activated as the Social platform");
			return Instance;
		}

		/// <summary>Between tests: sign out and put Social back to its unactivated state.</summary>
		internal static void ResetForHost()
		{
			if (instance != null) instance.user.SignOut();
			instance = null;
			DebugLogEnabled = false;
			UnityEngine.Social.Active = null;
		}

		public ILocalUser localUser { get { return user; } }

		internal string PlayerId { get { return user.authenticated ? user.id : null; } }

		internal bool SavedGamesEnabled { get { return configuration.savedGamesEnabled; } }

		internal static void LogDebug(string line)
		{
			if (DebugLogEnabled) UnityEngine.Debug.Log(line);
		}

		/// <summary>Signs in as the player PLAY_GAMES_PLAYER names ("Player" when unset; an empty
		/// value fails).</summary>
		public void Authenticate(Action<bool> callback, bool silent)
		{
			// Sign-in here only reads the PLAY_GAMES_PLAYER environment variable and records the
			// player in the local store, where the plug-in signs in through Google Play services;
			// silent changes nothing but the log line.
			string name = Environment.GetEnvironmentVariable("PLAY_GAMES_PLAYER");
			if (name == null) name = "Player";
			name = name.Trim();
			if (name.Length == 0)
			{
				user.SignOut();
				UnityEngine.Debug.Log("Play Games: sign-in failed" + (silent ? " (silent)" : "") + ", no player");
				if (callback != null) callback(false);
				return;
			}
			string id = "p_" + name;
			PlayGamesStore store = PlayGamesStore.Load();
			store.Players[id] = name;
			store.Save();
			user.SignIn(id, name);
			UnityEngine.Debug.Log("Play Games: signed in" + (silent ? " (silent)" : "") + " as " + name + " (" + id + ")");
			if (callback != null) callback(true);
		}

		/// <summary>Keeps the score if it beats the player's best on that board.</summary>
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			// A higher value always counts as better here, while a Play Games leaderboard may be
			// set to rank smaller scores first.
			string player = PlayerId;
			if (player == null || string.IsNullOrEmpty(board))
			{
				UnityEngine.Debug.Log("Play Games: score " + score + " to " + board + " not reported, "
					+ (player == null ? "not signed in" : "no leaderboard id"));
				if (callback != null) callback(false);
				return;
			}
			PlayGamesStore store = PlayGamesStore.Load();
			Dictionary<string, PlayGamesScoreEntry> scores;
			if (!store.Leaderboards.TryGetValue(board, out scores))
			{
				scores = new Dictionary<string, PlayGamesScoreEntry>();
				store.Leaderboards[board] = scores;
			}
			PlayGamesScoreEntry best;
			if (!scores.TryGetValue(player, out best) || score > best.Value)
			{
				PlayGamesScoreEntry entry = new PlayGamesScoreEntry();
				entry.Value = score;
				entry.Date = DateTime.Now;
				scores[player] = entry;
				store.Save();
				UnityEngine.Debug.Log("Play Games: score " + score + " reported to " + board + " for " + player + ", new best");
			}
			else
			{
				UnityEngine.Debug.Log("Play Games: score " + score + " reported to " + board + " for " + player + ", best stays " + best.Value);
			}
			if (callback != null) callback(true);
		}

		/// <summary>Keeps the player's highest progress for the achievement.</summary>
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			// Progress is only stored as a number: 100 does not unlock and 0 does not reveal the
			// achievement, as they do in the plug-in.
			string player = PlayerId;
			if (player == null || string.IsNullOrEmpty(achievementID))
			{
				UnityEngine.Debug.Log("Play Games: achievement " + achievementID + " not reported, "
					+ (player == null ? "not signed in" : "no achievement id"));
				if (callback != null) callback(false);
				return;
			}
			PlayGamesStore store = PlayGamesStore.Load();
			Dictionary<string, double> mine;
			if (!store.Achievements.TryGetValue(player, out mine))
			{
				mine = new Dictionary<string, double>();
				store.Achievements[player] = mine;
			}
			double old;
			bool had = mine.TryGetValue(achievementID, out old);
			if (!had || progress > old)
			{
				mine[achievementID] = progress;
				store.Save();
			}
			UnityEngine.Debug.Log("Play Games: achievement " + achievementID + " progress " + progress.ToString(CultureInfo.InvariantCulture)
				+ " for " + player + ", kept " + mine[achievementID].ToString(CultureInfo.InvariantCulture));
			if (callback != null) callback(true);
		}

		/// <summary>Profiles of the known ids, in the order asked; unknown ids are left out.</summary>
		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			// Only ids that have signed in through this local store are found, and nothing is
			// found while signed out, unlike the plug-in, which loads profiles from the service.
			List<IUserProfile> found = new List<IUserProfile>();
			if (PlayerId != null && userIDs != null)
			{
				PlayGamesStore store = PlayGamesStore.Load();
				foreach (string id in userIDs)
				{
					string name;
					if (id != null && store.Players.TryGetValue(id, out name))
						found.Add(new PlayGamesUserProfile(id, name));
				}
			}
			LogDebug("Play Games: LoadUsers " + (userIDs == null ? 0 : userIDs.Length) + " ids, " + found.Count + " found");
			if (callback != null) callback(found.ToArray());
		}

		public void ShowAchievementsUI()
		{
			// No screen opens, where the plug-in shows its achievements interface; this writes a
			// log line only.
			UnityEngine.Debug.Log("Play Games: achievements UI shown"
				+ (PlayerId == null ? " (not signed in)" : " for " + user.userName + ": " + AchievementSummary()));
		}

		public void ShowLeaderboardUI()
		{
			UnityEngine.Debug.Log("Play Games: leaderboards UI shown"
				+ (PlayerId == null ? " (not signed in)" : " for " + user.userName));
		}

		string AchievementSummary()
		{
			Dictionary<string, double> mine;
			if (!PlayGamesStore.Load().Achievements.TryGetValue(PlayerId, out mine) || mine.Count == 0) return "none";
			List<string> parts = new List<string>();
			foreach (KeyValuePair<string, double> a in mine)
				parts.Add(a.Key + " " + a.Value.ToString(CultureInfo.InvariantCulture));
			return string.Join(", ", parts);
		}

		/// <summary>The board ranked (1 = best; equal scores ordered by name), at most rowCount
		/// from the top, and the signed-in player's own entry, half a second later.</summary>
		public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount,
			LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
		{
			IScore[] top;
			IScore mine;
			// start, collection and timeSpan are ignored, so rows always come from the top of one
			// all-time board, where the plug-in honours all three.
			Rank(leaderboardId, rowCount, out top, out mine);
			LeaderboardScoreData data = new LeaderboardScoreData();
			data.Scores = top;
			data.PlayerScore = mine;
			data.Valid = PlayerId != null && !string.IsNullOrEmpty(leaderboardId);
			LogDebug("Play Games: LoadScores " + leaderboardId + ", " + top.Length + " rows, own rank " + mine.rank);
			// The scores come back a moment later, as over the network.
			if (callback != null) UnityEngine.Engine.Later(0.5f, () => callback(data));
		}

		public ILeaderboard CreateLeaderboard()
		{
			return new SocialLeaderboard(this);
		}

		public void LoadScores(ILeaderboard board, Action<bool> callback)
		{
			SocialLeaderboard sb = board as SocialLeaderboard;
			if (PlayerId == null || sb == null || string.IsNullOrEmpty(sb.id))
			{
				if (callback != null) callback(false);
				return;
			}
			IScore[] top;
			IScore mine;
			// Only the board's id is read, and up to 100 rows always come from the top, where the
			// plug-in follows the range and scopes set on the leaderboard.
			Rank(sb.id, SocialLeaderboardRows, out top, out mine);
			sb.scores = top;
			sb.localUserScore = mine;
			LogDebug("Play Games: leaderboard " + sb.id + " loaded, " + top.Length + " rows, own rank " + mine.rank);
			if (callback != null) callback(true);
		}

		void Rank(string board, int rowCount, out IScore[] top, out IScore mine)
		{
			string player = PlayerId;
			mine = new PlayGamesScore(board, player ?? string.Empty, 0, 0, DateTime.MinValue);
			List<PlayGamesScore> all = new List<PlayGamesScore>();
			PlayGamesStore store = PlayGamesStore.Load();
			Dictionary<string, PlayGamesScoreEntry> scores;
			if (player != null && !string.IsNullOrEmpty(board) && store.Leaderboards.TryGetValue(board, out scores))
			{
				List<KeyValuePair<string, PlayGamesScoreEntry>> entries = new List<KeyValuePair<string, PlayGamesScoreEntry>>(scores);
				entries.Sort((a, b) =>
				{
					int c = b.Value.Value.CompareTo(a.Value.Value);
					if (c == 0) c = string.CompareOrdinal(store.NameOf(a.Key), store.NameOf(b.Key));
					if (c == 0) c = string.CompareOrdinal(a.Key, b.Key);
					return c;
				});
				for (int i = 0; i < entries.Count; i++)
				{
					PlayGamesScore s = new PlayGamesScore(board, entries[i].Key, entries[i].Value.Value, i + 1, entries[i].Value.Date);
					all.Add(s);
					if (entries[i].Key == player) mine = s;
				}
			}
			if (rowCount < 0) rowCount = 0;
			if (all.Count > rowCount) all.RemoveRange(rowCount, all.Count - rowCount);
			top = all.ToArray();
		}

		public ISavedGameClient SavedGame { get { return savedGameClient; } }
	}

	internal class PlayGamesLocalUser : ILocalUser
	{
		public bool authenticated { get; private set; }
		public string id { get; private set; }
		public string userName { get; private set; }

		internal PlayGamesLocalUser()
		{
			SignOut();
		}

		internal void SignIn(string playerId, string name)
		{
			id = playerId;
			userName = name;
			authenticated = true;
		}

		internal void SignOut()
		{
			id = string.Empty;
			userName = string.Empty;
			authenticated = false;
		}
	}

	internal class PlayGamesUserProfile : IUserProfile
	{
		internal PlayGamesUserProfile(string id, string userName)
		{
			this.id = id;
			this.userName = userName;
		}

		public string id { get; private set; }
		public string userName { get; private set; }
	}

	internal class PlayGamesScore : IScore
	{
		internal PlayGamesScore(string board, string userID, long value, int rank, DateTime date)
		{
			leaderboardID = board;
			this.userID = userID;
			this.value = value;
			this.rank = rank;
			this.date = date;
		}

		public string leaderboardID { get; private set; }
		public string userID { get; private set; }
		public long value { get; private set; }
		public string formattedValue { get { return value.ToString(CultureInfo.InvariantCulture); } }
		public int rank { get; private set; }
		public DateTime date { get; private set; }
	}
}

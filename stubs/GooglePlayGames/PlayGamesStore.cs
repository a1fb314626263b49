// Stand-in for the Play Games plug-in: the local "service" data (players, leaderboards,
// achievements) kept in playgames.json in the persistent data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace GooglePlayGames
{
	internal class PlayGamesScoreEntry
	{
		public long Value { get; set; }
		public DateTime Date { get; set; }
	}

	/// <summary>The contents of playgames.json.</summary>
	internal class PlayGamesStore
	{
		/// <summary>player id → player name</summary>
		public Dictionary<string, string> Players { get; set; }
		/// <summary>leaderboard id → player id → best score</summary>
		public Dictionary<string, Dictionary<string, PlayGamesScoreEntry>> Leaderboards { get; set; }
		/// <summary>player id → achievement id → highest progress</summary>
		public Dictionary<string, Dictionary<string, double>> Achievements { get; set; }

		static readonly JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true };

		/// <summary>The folder is read at each call, as the host may change it between runs.</summary>
		internal static string Folder
		{
			get { return UnityEngine.Application.persistentDataPath ?? string.Empty; }
		}

		static string FilePath
		{
			get { return Path.Combine(Folder, "playgames.json"); }
		}

		internal static PlayGamesStore Load()
		{
			PlayGamesStore store = null;
			string path = FilePath;
			if (File.Exists(path))
			{
				try
				{
					store = JsonSerializer.Deserialize<PlayGamesStore>(File.ReadAllText(path, Encoding.UTF8), options);
				}
				catch (JsonException e)
				{
					UnityEngine.Debug.Log("Play Games: " + path + " is unreadable (" + e.Message + "), starting empty");
				}
			}
			if (store == null) store = new PlayGamesStore();
			if (store.Players == null) store.Players = new Dictionary<string, string>();
			if (store.Leaderboards == null) store.Leaderboards = new Dictionary<string, Dictionary<string, PlayGamesScoreEntry>>();
			if (store.Achievements == null) store.Achievements = new Dictionary<string, Dictionary<string, double>>();
			return store;
		}

		internal void Save()
		{
			string folder = Folder;
			if (folder.Length > 0) Directory.CreateDirectory(folder);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(this, options), Encoding.UTF8);
		}

		internal string NameOf(string playerId)
		{
			string name;
			return Players.TryGetValue(playerId, out name) ? name : playerId;
		}

		/// <summary>Turns an id or save name into a safe file name part.</summary>
		internal static string SafeName(string s)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in s)
			{
				bool ok = char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == '.' || c == ' ';
				sb.Append(ok ? c : '_');
			}
			string r = sb.ToString();
			return r.Trim('.', ' ').Length == 0 ? "_" + r.Length : r;
		}
	}
}

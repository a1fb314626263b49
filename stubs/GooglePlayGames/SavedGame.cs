// Stand-in for the Play Games plug-in: saved games, kept as files in the persistent data folder
// (playgames_saves/<player id>/<save name>.bytes, with its metadata in <save name>.meta.json).
using System;
using System.IO;
using System.Text;
using System.Text.Json;

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus
	{
		Success = 1,
		AuthenticationError = -1,
		BadInputError = -2,
		InternalError = -3,
	}

	public enum ConflictResolutionStrategy
	{
		/// <summary>Of two conflicting copies, keep the one with the longer play time. The local
		/// store holds one copy per save, so no conflict arises.</summary>
		UseLongestPlaytime = 1,
	}

	public interface ISavedGameMetadata
	{
		string Filename { get; }
		string Description { get; }
		TimeSpan TotalTimePlayed { get; }
	}

	/// <summary>
	/// Only three of the plug-in's saved-game calls exist here; listing, deleting and the selection
	/// screen have no counterpart.
	/// </summary>
	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source,
			ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
			Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
	}

	/// <summary>Changes to apply to a save's metadata at commit; what is not set stays.</summary>
	public class SavedGameMetadataUpdate
	{
		internal bool hasPlayedTime;
		internal TimeSpan playedTime;
		internal string description;

		public class Builder
		{
			readonly SavedGameMetadataUpdate update = new SavedGameMetadataUpdate();

			public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
			{
				update.hasPlayedTime = true;
				update.playedTime = newPlayedTime;
				return this;
			}

			public Builder WithUpdatedDescription(string description)
			{
				update.description = description;
				return this;
			}

			public SavedGameMetadataUpdate Build()
			{
				SavedGameMetadataUpdate copy = new SavedGameMetadataUpdate();
				copy.hasPlayedTime = update.hasPlayedTime;
				copy.playedTime = update.playedTime;
				copy.description = update.description;
				return copy;
			}
		}
	}

	/// <summary>Metadata of an opened save; it belongs to the player who opened it. The public
	/// properties are also the shape of the .meta.json file.</summary>
	internal class SavedGameMetadata : ISavedGameMetadata
	{
		public string Filename { get; set; }
		public string Description { get; set; }
		public TimeSpan TotalTimePlayed { get; set; }

		internal string playerId;
	}

	internal class LocalSavedGameClient : ISavedGameClient
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true };
		readonly PlayGamesPlatform platform;

		internal LocalSavedGameClient(PlayGamesPlatform platform)
		{
			this.platform = platform;
		}

		static string PlayerFolder(string playerId)
		{
			return Path.Combine(PlayGamesStore.Folder, "playgames_saves", PlayGamesStore.SafeName(playerId));
		}

		static string DataPath(string playerId, string filename)
		{
			return Path.Combine(PlayerFolder(playerId), PlayGamesStore.SafeName(filename) + ".bytes");
		}

		static string MetaPath(string playerId, string filename)
		{
			return Path.Combine(PlayerFolder(playerId), PlayGamesStore.SafeName(filename) + ".meta.json");
		}

		/// <summary>Success when the metadata was opened by the player signed in now.</summary>
		SavedGameRequestStatus Check(ISavedGameMetadata metadata, out SavedGameMetadata meta)
		{
			// Any metadata the signed-in player opened passes, as often as it is used; in the
			// plug-in a commit closes the save, and reading or committing closed metadata fails.
			meta = metadata as SavedGameMetadata;
			if (platform.PlayerId == null) return SavedGameRequestStatus.AuthenticationError;
			if (meta == null || meta.playerId != platform.PlayerId) return SavedGameRequestStatus.BadInputError;
			return SavedGameRequestStatus.Success;
		}

		public void OpenWithAutomaticConflictResolution(string filename, DataSource source,
			ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
		{
			// source and resolutionStrategy are ignored, and the save opens even when saved games
			// were not enabled in the configuration, which only adds a note to the log; the
			// plug-in needs EnableSavedGames for saved-game calls.
			string player = platform.PlayerId;
			SavedGameRequestStatus status = SavedGameRequestStatus.Success;
			SavedGameMetadata meta = null;
			if (player == null) status = SavedGameRequestStatus.AuthenticationError;
			else if (string.IsNullOrEmpty(filename)) status = SavedGameRequestStatus.BadInputError;
			else
			{
				string path = MetaPath(player, filename);
				if (File.Exists(path))
				{
					try
					{
						meta = JsonSerializer.Deserialize<SavedGameMetadata>(File.ReadAllText(path, Encoding.UTF8), options);
					}
					catch (JsonException)
					{
						meta = null;
					}
				}
				if (meta == null)
				{
					meta = new SavedGameMetadata();
					meta.TotalTimePlayed = TimeSpan.Zero;
					meta.Description = string.Empty;
				}
				meta.Filename = filename;
				meta.playerId = player;
			}
			PlayGamesPlatform.LogDebug("Play Games: saved game '" + filename + "' opened: " + status
				+ (meta == null ? "" : ", played " + meta.TotalTimePlayed.TotalMinutes.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + " min")
				+ (platform.SavedGamesEnabled ? "" : " (saved games not enabled in the configuration)"));
			if (completedCallback != null) completedCallback(status, meta);
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			SavedGameMetadata meta;
			SavedGameRequestStatus status = Check(metadata, out meta);
			byte[] data = null;
			if (status == SavedGameRequestStatus.Success)
			{
				string path = DataPath(meta.playerId, meta.Filename);
				data = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
			}
			PlayGamesPlatform.LogDebug("Play Games: saved game '" + (metadata == null ? null : metadata.Filename) + "' read: " + status
				+ (data == null ? "" : ", " + data.Length + " bytes"));
			if (completedCallback != null) completedCallback(status, data);
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
			Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			SavedGameMetadata meta;
			SavedGameRequestStatus status = Check(metadata, out meta);
			if (status == SavedGameRequestStatus.Success && updatedBinaryData == null) status = SavedGameRequestStatus.BadInputError;
			SavedGameMetadata saved = null;
			if (status == SavedGameRequestStatus.Success)
			{
				saved = new SavedGameMetadata();
				saved.Filename = meta.Filename;
				saved.Description = meta.Description;
				saved.TotalTimePlayed = meta.TotalTimePlayed;
				saved.playerId = meta.playerId;
				if (updateForMetadata != null)
				{
					if (updateForMetadata.hasPlayedTime) saved.TotalTimePlayed = updateForMetadata.playedTime;
					if (updateForMetadata.description != null) saved.Description = updateForMetadata.description;
				}
				try
				{
					Directory.CreateDirectory(PlayerFolder(saved.playerId));
					File.WriteAllBytes(DataPath(saved.playerId, saved.Filename), updatedBinaryData);
					File.WriteAllText(MetaPath(saved.playerId, saved.Filename), JsonSerializer.Serialize(saved, options), Encoding.UTF8);
				}
				catch (IOException)
				{
					status = SavedGameRequestStatus.InternalError;
					saved = null;
				}
			}
			UnityEngine.Debug.Log("Play Games: saved game '" + (metadata == null ? null : metadata.Filename) + "' commit: " + status
				+ (saved == null ? "" : ", " + updatedBinaryData.Length + " bytes, played "
					+ saved.TotalTimePlayed.TotalMinutes.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + " min, '" + saved.Description + "'"));
			if (callback != null) callback(status, saved);
		}
	}
}

/*
 * Wraps Google Play Games sign-in, leaderboards, achievements and saved games, reached through the
 * static _this set in Awake. Init configures, activates and signs in PlayGamesPlatform. The
 * leaderboard, score and achievement methods report false, or only log, while the local user is
 * not authenticated. Saved data goes in order: CheckDataFromCloud opens a snapshot and yields
 * metadata, which ReadDataFromCloud reads from or SynDataToCloud commits new bytes against.
 * LoadScore adds records named "..." to EX_Function.instance, and LoadUsersProfile can replace
 * such names with profile user names.
 */
using UnityEngine;
using System;

namespace Pine.Unity
{
	using GooglePlayGames;
	using GooglePlayGames.BasicApi;
	using GooglePlayGames.BasicApi.SavedGame;
	using UnityEngine.SocialPlatforms;

	public class GoogleService : MonoBehaviour
	{
		public static GoogleService _this;
		private void Awake()
		{
			_this = this;
		}
		static Action<bool> hu;
		public void Init (Action<bool> signInCallBack, bool IsEnableSaveGames)
		{
			IsEnableSaveGames = false;

			PlayGamesClientConfiguration config = null;

			if (IsEnableSaveGames) {
				config = new PlayGamesClientConfiguration.Builder()
					// enables saving game progress.
					.EnableSavedGames()
					.Build();
			} else {
				config = new PlayGamesClientConfiguration.Builder()
					.Build();
			}
			// Activate makes PlayGamesPlatform the Social.Active implementation, so the
			// Social.LoadUsers call in LoadUsersProfile reaches Google Play. InitializeInstance
			// comes before it so that the config built above is the one used.
			PlayGamesPlatform.DebugLogEnabled = true;
			PlayGamesPlatform.InitializeInstance(config);
			PlayGamesPlatform.Activate();

			// Passing false requests a non-silent sign-in, so the player may be prompted;
			// signInCallBack receives whether authentication succeeded.
			PlayGamesPlatform.Instance.Authenticate(signInCallBack, false);

		}

		public bool IsAuthenticated()
		{
			Debug.Log("<>==### 4" + PlayGamesPlatform.Instance.localUser.authenticated);
			return PlayGamesPlatform.Instance.localUser.authenticated;
		}

		/// <summary>
		/// Repeats the non-silent Authenticate from Init without rebuilding or reactivating the
		/// platform.
		/// </summary>
		public void SignInManual(Action<bool> signInCallBack)
		{
			PlayGamesPlatform.Instance.Authenticate(signInCallBack, false);
		}

		/// <summary>
		/// When signed out, onComplete gets false at once and no request is made; otherwise it
		/// later gets the success flag of the PlayGamesPlatform report.
		/// </summary>
		public void ReportScore(long score, string leaderBoardId, Action<bool> onComplete)
		{			
			{
				if (IsAuthenticated())
				{
					Debug.Log("Turtle Google Play Report Score -- score: " + score + "-- leaderBoardId: " + leaderBoardId);
					Social.ReportScore(score, leaderBoardId, (bool success) =>
					{
					});
					
					PlayGamesPlatform.Instance.ReportScore(score, leaderBoardId, (bool success) =>
					{
						if (success)
						{
							Debug.Log("Report score " + score + " to leaderboard " + leaderBoardId );
							onComplete.Invoke(true);
						}
						else
						{
							Debug.Log("FAIL : Report score " + score + " to leaderboard " + leaderBoardId );
							onComplete.Invoke(false);
						}
					});

				}
				else
				{
					Debug.Log("Report score fail -> not login");
					onComplete.Invoke(false);
				}
			}
		}

		/// <summary>
		/// Opens the UI that lists all leaderboards; when signed out it only logs.
		/// </summary>
		public void ShowLeaderBoard()
		{
			{
				if (IsAuthenticated())
					PlayGamesPlatform.Instance.ShowLeaderboardUI();
				else
				{
					Debug.Log("ShowLeaderBoard fail -> not login");
				}
			}

		}


		public void ShowAchievements()
		{
			{
				if (IsAuthenticated())
					PlayGamesPlatform.Instance.ShowAchievementsUI();
				else
				{
					Debug.Log("ShowAchievements fail -> not login");
				}
			}

		}




		/// <summary>
		/// progress is passed through unchanged; when signed out, onComplete gets false without a
		/// request.
		/// </summary>
		public void ReportAchivement(string achivementId, double progress, Action<bool> onComplete)
		{
			{
				if (IsAuthenticated())
				{
					PlayGamesPlatform.Instance.ReportProgress(achivementId, progress, (bool success) =>
					{
						onComplete.Invoke(success);
					});
				}
				else
				{
					onComplete.Invoke(false);
				}
			}
		}

		/// <summary>
		/// Opens the single snapshot named "GoogleDriveSave", using the cached copy when one exists
		/// and otherwise the network copy; on a conflict, the copy with the longest playtime wins.
		/// The metadata handed to actionCallBack is what ReadDataFromCloud and SynDataToCloud take,
		/// so this call comes first.
		/// </summary>
		public void CheckDataFromCloud(Action<SavedGameRequestStatus, ISavedGameMetadata> actionCallBack)
		{
			ISavedGameClient savedGame = PlayGamesPlatform.Instance.SavedGame;
			//Load data on network and cache
			savedGame.OpenWithAutomaticConflictResolution("GoogleDriveSave", DataSource.ReadCacheOrNetwork,
				ConflictResolutionStrategy.UseLongestPlaytime, actionCallBack);
		}

		/// <summary>
		/// Expects the metadata from CheckDataFromCloud; the bytes arrive through completedCallback
		/// along with the request status.
		/// </summary>
		public void ReadDataFromCloud(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(metadata, completedCallback);
		}

		public void SynDataToCloud(ISavedGameMetadata game, byte[] savedData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
			// Played time grows by one minute per commit, so 30.5 minutes becomes 31.5. Each
			// commit therefore outranks the one it replaces under the UseLongestPlaytime
			// resolution used when opening. The description records the local time.
			SavedGameMetadataUpdate updatedMetadata = builder
				.WithUpdatedPlayedTime(TimeSpan.FromMinutes(game.TotalTimePlayed.TotalMinutes + 1))
				.WithUpdatedDescription("Saved at: " + System.DateTime.Now)
				.Build();

			ISavedGameClient savedClient = PlayGamesPlatform.Instance.SavedGame;
			savedClient.CommitUpdate(game, updatedMetadata, savedData, callback);

		}

		/// <summary>
		/// Adds records for the top 100 all-time public scores, then adds the signed-in player once
		/// if they were not among them. onCompleted is true only after the scores arrive, and false
		/// with no records when the load fails.
		/// </summary>
		public void LoadScore(string leaderBoardID, Action<bool> onCompleted)
		{
			{
				if (IsAuthenticated())
				{
					PlayGamesPlatform.Instance.LoadScores(
						leaderBoardID,
						LeaderboardStart.TopScores,
						100,
						LeaderboardCollection.Public,
						LeaderboardTimeSpan.AllTime,
						(data) =>
						{
							if (!data.Valid)
							{
								onCompleted.Invoke(false);
								return;
							}
							Debug.Log("<>==#### LOAD SCORE: " + data.Scores.Length);

							bool userInserted = false;

							// add top users
							foreach (var item in data.Scores)
							{
								// Entries with rank 0 are skipped, so only ranked scores become
								// records.
								if (item.rank != 0)
								{
									// The raw value, as formattedValue may hold grouping
									// separators or a time format.
									int score = (int)item.value;

									var user = new EX_Function.UserRecords();
									user.UserID = item.userID;
									user.Score = score;
									user.Rank = item.rank;
									user.Name = "...";

									Debug.LogFormat(" player User {0} score {1} rank {2}", user.UserID, user.Score, user.Rank);

									// The player's own entry is flagged true and marked as
									// inserted, so the fallback below does not add it a second
									// time.
									if (data.PlayerScore.userID.Equals(item.userID))
									{
										userInserted = true;

										EX_Function.instance.AddUserRecord(user.UserID, user.Name, user.Score, user.Rank, true);
									}
									else
									{
										EX_Function.instance.AddUserRecord(user.UserID, user.Name, user.Score, user.Rank, false);
									}
								}

							}

							// add me
							if (!userInserted)
							{
								var me = data.PlayerScore;
								Debug.LogFormat("me {0} score {1} rand {2}", me.userID, me.formattedValue, me.rank);

								// Casting the long value to int wraps for scores above
								// int.MaxValue, as the cast in the loop above also does.
								int score = (int)me.value;

								EX_Function.instance.AddUserRecord(me.userID, "...", score, me.rank, true);
							}

							// return
							onCompleted.Invoke(true);
						});

				}
				else
					onCompleted.Invoke(false);

			}

		}


		/// <summary>
		/// Same query as LoadScore, but only the player's rank is returned; 0 means they were not
		/// in the 100 scores fetched, and a failed load gives false and 0.
		/// </summary>
		public void GetUserLeaderBoardRank(string leaderBoardID, Action<bool, int> actionCallback)
		{
			{
				if (IsAuthenticated())
				{
					PlayGamesPlatform.Instance.LoadScores(
						leaderBoardID,
						LeaderboardStart.TopScores,
						100,
						LeaderboardCollection.Public,
						LeaderboardTimeSpan.AllTime,
						(data) =>
						{
							if (!data.Valid)
							{
								actionCallback.Invoke(false, 0);
								return;
							}
							Debug.Log("<>==#### LOAD SCORE: " + data.Scores.Length);


							int rank = 0;

							// add top users
							foreach (var item in data.Scores)
							{
								if (item.rank != 0)
								{
									int score = 0;
									// score only feeds the log; TryParse leaves it at 0 when
									// formattedValue is not a plain integer, for example "1,234".
									int.TryParse(item.formattedValue, out score);

									var user = new EX_Function.UserRecords();
									user.UserID = item.userID;
									user.Score = score;
									user.Rank = item.rank;
									user.Name = "...";

									Debug.LogFormat(" player User {0} score {1} rank {2}", user.UserID, user.Score, user.Rank);

									// Only a ranked entry whose userID matches PlayerScore sets
									// rank.
									if (data.PlayerScore.userID.Equals(item.userID))
									{
										rank = user.Rank;
									}

								}

							}

							actionCallback.Invoke(true, rank);

						});

				}
				else
					actionCallback.Invoke(false, 0);

			}

		}

		/// <summary>
		/// Linear search that returns the first profile whose id equals id, or null when none does.
		/// </summary>
		IUserProfile FindUser(IUserProfile[] arr, string id)
		{
			for (int i = 0; i < arr.Length; i++)
			{
				if (arr[i].id == id)
					return arr[i];
			}

			return null;
		}

		/// <summary>
		/// Requests every id in one Social.LoadUsers call, then copies userName into each record
		/// whose id came back; other records keep their current Name. onComplete gets true once the
		/// request returns, however many profiles were found, and gets false at once for an empty
		/// list, with no request made.
		/// </summary>
		public void LoadUsersProfile(System.Collections.Generic.List<EX_Function.UserRecords> listUsers, Action<bool> onComplete)
		{
			int count = listUsers.Count;
			Debug.Log(" #### Load UserProfile -- num: " + count);
			if (count > 0)
			{
				string[] userIds = new string[count];
				for (int i = 0; i < count; i++)
				{
					userIds[i] = listUsers[i].UserID;
				}

				Social.LoadUsers(userIds, (Users) =>
				{
					Debug.Log(" #### Loading UserProfile");
					foreach (var item in listUsers)
					{
						var user = FindUser(Users, item.UserID);
						if (user != null)
							item.Name = user.userName;

						Debug.Log(" #### UserProfile -- userID: " + item.UserID + "-- userName: " + item.Name);
					}

					onComplete.Invoke(true);
				});
			}
			else
			{
				onComplete.Invoke(false);
			}


		}


	}
}

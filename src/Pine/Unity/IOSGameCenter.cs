/*
 * Handles Game Center leaderboards and achievements through Unity's Social API, kept as a single
 * scene instance in _this. Every action depends on loginStatus, which starts at NotLogin. While
 * signed out, the methods log, report false, or clear the leaderboard loading UI. LoadScore fills
 * EX_Function's user records and then its UI.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Pine.Unity
{
	using UnityEngine.SocialPlatforms.GameCenter;
	public class IOSGameCenter : MonoBehaviour
	{
		public static IOSGameCenter _this;
		public bool _initComplete = false;

		private enumLoginStatus loginStatus;


		void Awake()
		{
			// The first instance claims _this; any later one destroys its whole GameObject, not
			// just this component.
			if (_this == null)
			{
				_this = this;
			}
			else if (!Equals(_this, this))
			{
				Destroy(gameObject);
			}
		}

		public void InitGameCenter()
		{
		}

		public bool IsAuthenticated()
		{
			return loginStatus == enumLoginStatus.Loged;
		}

		public void ShowLeaderBoard(string leaderBoardId)
		{
			if (loginStatus == enumLoginStatus.Loged)
			{
			}
			else
			{
				Debug.Log("loginStatus = " + loginStatus);
			}
		}

		public void ShowAchivementBoard()
		{
			if (loginStatus == enumLoginStatus.Loged)
			{
				Social.ShowAchievementsUI();
			}
			else
			{
				Debug.Log("loginStatus = " + loginStatus);
			}
		}

		/// <summary>
		/// The result is only logged; no callback tells the caller whether the report succeeded.
		/// </summary>
		public void ReportScore(long score, string leaderBoardID)
		{
			if (loginStatus == enumLoginStatus.Loged)
			{
				Social.ReportScore(score, leaderBoardID, success =>
				{
					if (success)
					{
						Debug.Log("Report score " + score + " to leaderboard " + leaderBoardID + " successful");
					}
					else
					{
						Debug.Log("FAIL : Report score " + score + " to leaderboard " + leaderBoardID);
					}
				});

			}
			else
			{
				Debug.Log("loginStatus = " + loginStatus);
			}
		}

		/// <summary>
		/// When signed out, onComplete gets false at once; otherwise it gets the result of
		/// Social.ReportProgress.
		/// </summary>
		public void ReportAchivement(string achivementId, double progress, Action<bool> onComplete)
		{
			if (loginStatus == enumLoginStatus.Loged)
			{
				Social.ReportProgress(achivementId, progress, (result) =>
				{
					onComplete.Invoke(result);
				});
			}
			else
			{
				onComplete.Invoke(false);
			}
		}

		public void OpenGamecenterCompleteBanner() {
		}

		public void LoadScore(string leaderBoardID)
		{
			if (loginStatus == enumLoginStatus.Loged) {
				ILeaderboard leader = Social.CreateLeaderboard();
				leader.id = leaderBoardID;
				leader.LoadScores(success =>
				{
					if (success)
					{
						string str = "MyScore:\n";
						// The local player's score is added first, as "Me" and flagged true,
						// before any other entry.
						IScore player = leader.localUserScore;
						str += "\t id:" + player.userID + " value:" + player.formattedValue + " date:" + player.date + " rank:" + player.rank + "\n";

						// The raw value, as formattedValue may hold spaces, other separators or
						// a time format.
						EX_Function.instance.AddUserRecord(player.userID, "Me", player.value, player.rank, true);

						str = "Leaderboard:\n";
						int i = 0;
						foreach (var score in leader.scores)
						{
							// Equals compares the user ids as strings, skipping the local player,
							// who was already added.
							if (!Equals(player.userID, score.userID))
							{
								str += "\t id:" + score.userID + " value:" + score.formattedValue + " date:" + score.date + " rank:" + score.rank + "\n";
								Debug.Log(str);
								// i counts the entries added, so at most 100 others are added:
								// after the hundredth add, i is 100 and the next candidate ends
								// the loop.
								if (i >= 100)
									break;
								else
								{
									i++;

									EX_Function.instance.AddUserRecord(score.userID, "Player", score.value, score.rank, false);
								}
							}
						}

						EX_Function.instance.AddUserProfileToUI();
					}
					else
					{
						Debug.Log("Load leaderboard fail");
					}
					// This runs on success and on failure, and the signed-out branch below does
					// the same, so every path through LoadScore clears the loading UI.
					LeaderBoardController.instance.DisableLeaderBoardUILoadingUI();
				});
			}
			else
			{
				Debug.Log("User is not authorize with gamecenter");
				LeaderBoardController.instance.DisableLeaderBoardUILoadingUI();
			}
		}

		public void GetUserLeaderBoardRank(string leaderBoardID, Action<bool, int> actionCallback)
		{
			if (IsAuthenticated())
			{
			}
			else
			{
				Debug.Log("User is not authorize with gamecenter");
				// When signed out, the callback gets false with rank 0.
				actionCallback.Invoke(false, 0);
			}
		}

		/// <summary>
		/// NotLogin comes first, so it is the default value of loginStatus.
		/// </summary>
		enum enumLoginStatus
		{
			NotLogin,
			Loging,
			Loged,
		}
	}
}

/*
 * Builds a level as a horizontal row of segment prefabs loaded from Resources, and tracks the
 * recycle bins inside them. LevelManagerLoad first caches the per-second and per-pickup scores for
 * the chosen mode. It then picks the level's name and prefab counts, and places a start segment,
 * alternating content and filler segments, and an end segment, each shifted right by the widths
 * measured before it. Bins found in placed segments go into three parallel lists, which
 * GetIndexNearChar, SetActiveCollectTrash, GetRecyclePos and OnCompleted all index by the same
 * number. Collecting into the same bin again and again raises a combo that selects the score
 * sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake to the most recently awakened instance.
	/// </summary>
	public static LevelManager lvManager;

	/// <summary>
	/// Prefab counts for each level and difficulty. Random picks use indices 1 to count - 1; the
	/// cheat path uses 0 to count - 1.
	/// </summary>
	public int num_Sapa_easy;
	public int num_Sapa_normal;
	public int num_Sapa_hard;

	public int num_Mekong_easy;
	public int num_Mekong_normal;
	public int num_Mekong_hard;

	public int num_Hanoi_easy;
	public int num_Hanoi_normal;
	public int num_Hanoi_hard;

	public int num_Halong_easy;
	public int num_Halong_normal;
	public int num_Halong_hard;

	public int num_HCM_easy;
	public int num_HCM_normal;
	public int num_HCM_hard;

	GameObject segmentStart;
	GameObject segmentEnd;
	int NumSegmentEasy;
	int NumSegmentMedium;
	int NumSegmentHard;

	/// <summary>
	/// currentSeg holds every placed segment instance. currentRecycle, recycleAnim and
	/// currentAnimEntry are filled together, so one index names the same bin in all three.
	/// </summary>
	List<GameObject> currentSeg;
	List<GameObject> currentRecycle;
	/// <summary>
	/// -1 means no bin has been collected since the last load.
	/// </summary>
	int recycleIndexTarget;
	int recycleIndexOld;
	/// <summary>
	/// Counts consecutive collections into the same bin and selects the score sound.
	/// </summary>
	int comboNum;
	List< Spine.Unity.SkeletonAnimation> recycleAnim;
	List<Spine.TrackEntry> currentAnimEntry;




	void Awake(){
		lvManager = this;
	}
	void Start(){
	}

	public void LevelManagerLoad(int level, int gamemode)
	{

		// Design values are multiplied by 100 before caching, so a sheet value of 0.5 is cached as
		// 50.
		float mulitple = 100;

		if (gamemode == (int)GameDefineConst.enumGameMode.GAME_MODE_HARD) {
			GameDefineConst.CACHE_SCORE_PER_SEC = GameDesign.Instance._FileLevelDesign._SheetGeneral._propertyDetail[GameDefineConst.DEFINE_SCORE_PER_SECOND].Value_Hard * mulitple;
			GameDefineConst.CACHE_SCORE_OF_TRASH = GameDesign.Instance._FileLevelDesign._SheetGeneral._propertyDetail[GameDefineConst.DEFINE_SCORE_OF_TRASH].Value_Hard * mulitple;
			GameDefineConst.CACHE_SCORE_OF_MONSTER = GameDesign.Instance._FileLevelDesign._SheetGeneral._propertyDetail[GameDefineConst.DEFINE_SCORE_OF_MONSTER].Value_Hard * mulitple;
			GameDefineConst.CACHE_SCORE_OF_HEART = GameDesign.Instance._FileLevelDesign._SheetGeneral._propertyDetail[GameDefineConst.DEFINE_SCORE_OF_HEART].Value_Hard * mulitple;
			GameDefineConst.CACHE_SCORE_OF_BONUS = GameDesign.Instance._FileLevelDesign._SheetGeneral._propertyDetail[GameDefineConst.DEFINE_SCORE_OF_BONUS].Value_Hard * mulitple;
		} else if (gamemode == (int)GameDefineConst.enumGameMode.GAME_MODE_MEDIUM) {
			GameDefineConst.CACHE_SCORE_PER_SEC = GameDesign.Instance._FileLevelDesign._SheetGeneral._propertyDetail[GameDefineConst.DEFINE_SCORE_PER_SECOND].Value_Normal * mulitple;
			GameDefineConst.CACHE_SCORE_OF_TRASH = GameDesign.Instance._FileLevelDesign._SheetGeneral._propertyDetail[GameDefineConst.DEFINE_SCORE_OF_TRASH].Value_Normal * mulitple;
			GameDefineConst.CACHE_SCORE_OF_MONSTER = GameDesign.Instance._FileLevelDesign._SheetGeneral._propertyDetail[GameDefineConst.DEFINE_SCORE_OF_MONSTER].Value_Normal * mulitple;
			GameDefineConst.CACHE_SCORE_OF_HEART = GameDesign.Instance._FileLevelDesign._SheetGeneral._propertyDetail[GameDefineConst.DEFINE_SCORE_OF_HEART].Value_Normal * mulitple;
			GameDefineConst.CACHE_SCORE_OF_BONUS= GameDesign.Instance._FileLevelDesign._SheetGeneral._propertyDetail[GameDefineConst.DEFINE_SCORE_OF_BONUS].Value_Normal * mulitple;
		} else {
			// Any mode other than hard or medium reads the Easy column.
			GameDefineConst.CACHE_SCORE_PER_SEC = GameDesign.Instance._FileLevelDesign._SheetGeneral._propertyDetail[GameDefineConst.DEFINE_SCORE_PER_SECOND].Value_Easy * mulitple;
			GameDefineConst.CACHE_SCORE_OF_TRASH = GameDesign.Instance._FileLevelDesign._SheetGeneral._propertyDetail[GameDefineConst.DEFINE_SCORE_OF_TRASH].Value_Easy * mulitple;
			GameDefineConst.CACHE_SCORE_OF_MONSTER = GameDesign.Instance._FileLevelDesign._SheetGeneral._propertyDetail[GameDefineConst.DEFINE_SCORE_OF_MONSTER].Value_Easy * mulitple;
			GameDefineConst.CACHE_SCORE_OF_HEART = GameDesign.Instance._FileLevelDesign._SheetGeneral._propertyDetail[GameDefineConst.DEFINE_SCORE_OF_HEART].Value_Easy * mulitple;
			GameDefineConst.CACHE_SCORE_OF_BONUS = GameDesign.Instance._FileLevelDesign._SheetGeneral._propertyDetail[GameDefineConst.DEFINE_SCORE_OF_BONUS].Value_Easy * mulitple;
		}
			
		string levelName = string.Empty;
		// A level that matches none of the five leaves the segment counts as an earlier load set
		// them.
		if (level == GameDefineConst.GAME_LEVEL_SAPA) {
			levelName = "Sapa";
			NumSegmentEasy = num_Sapa_easy;
			NumSegmentMedium = num_Sapa_normal;
			NumSegmentHard = num_Sapa_hard;
		} else if (level == GameDefineConst.GAME_LEVEL_MEKONG) {
			levelName = "Mekong";
			NumSegmentEasy = num_Mekong_easy;
			NumSegmentMedium = num_Mekong_normal;
			NumSegmentHard = num_Mekong_hard;
		} else if (level == GameDefineConst.GAME_LEVEL_HANOI) {
			levelName = "HaNoi";
			NumSegmentEasy = num_Hanoi_easy;
			NumSegmentMedium = num_Hanoi_normal;
			NumSegmentHard = num_Hanoi_hard;
		} else if (level == GameDefineConst.GAME_LEVEL_HALONG) {
			levelName = "HaLong";
			NumSegmentEasy = num_Halong_easy;
			NumSegmentMedium = num_Halong_normal;
			NumSegmentHard = num_Halong_hard;
		} else if (level == GameDefineConst.GAME_LEVEL_HCM) {
			levelName = "HCM";
			NumSegmentEasy = num_HCM_easy;
			NumSegmentMedium = num_HCM_normal;
			NumSegmentHard = num_HCM_hard;
		}

		// Paths follow the form SegmentManage/<name>/<name>_<suffix>, for example
		// SegmentManage/Sapa/Sapa_Start.
		segmentStart = Resources.Load<GameObject> ("SegmentManage/" + levelName + "/" + levelName + "_Start");
		segmentEnd = Resources.Load<GameObject> ("SegmentManage/" + levelName + "/" + levelName + "_End");

		currentSeg = new List<GameObject> ();
		currentRecycle = new List<GameObject> ();
		recycleAnim = new List<Spine.Unity.SkeletonAnimation> ();
		currentAnimEntry = new List<Spine.TrackEntry> ();
		// The old index starts equal to the -1 target, so the first collection takes the continue
		// branch and sets comboNum to 1.
		recycleIndexTarget = -1;
		recycleIndexOld = recycleIndexTarget;
		comboNum = 0;
		// Counts come from the level sheet's row at index gamemode, with 0 for easy, 1 for medium
		// and 2 for hard.
		int num_easy = GetNumSegmentTypeInLevel (level, gamemode, 0);
		int num_normal = GetNumSegmentTypeInLevel (level, gamemode, 1);
		int num_hard = GetNumSegmentTypeInLevel (level, gamemode, 2);
		// Each content segment sits at an odd slot, with a filler at the even slot after it, plus
		// the opening and closing segments. For example, 2 easy, 1 normal and 1 hard give 9 slots:
		// 0 is the start, 1, 3, 5 and 7 hold content, 2, 4 and 6 are fillers, and 8 is the end.
		int num_seg_total = (num_easy + num_normal + num_hard) * 2 + 1;
		int countadd = 0;
		// posx adds up the widths placed so far. posy stays 0, so every segment shares one row.
		float posx = 0, posy = 0, first = 0, last = 0, add = 0, lastWidth = 0, numTypeExp = 0;
		bool isadd = false;
		for (countadd = 0; countadd < num_seg_total; countadd++) {
			first = 0;
			last = 0;
			GameObject seg = segmentStart;
			// The first and last slots are tested before parity, so they always get the start and
			// end prefabs.
			if (countadd == 0) {			
				seg = segmentStart;
				isadd = true;
			} else if (countadd == num_seg_total - 1) {
				seg = segmentEnd;
				isadd = true;
			} else if (countadd % 2 != 0) {
				// With the cheat on, every content slot loads the same prefab index, clamped in
				// place to count - 1, and the easy, normal and hard quotas are not reduced.
				if (EX_Function.instance._enable_cheat) {
					if (gamemode == (int)GameDefineConst.enumGameMode.GAME_MODE_EASY) {
						if (EX_Function.instance._cheat_level >= NumSegmentEasy - 1) {
							EX_Function.instance._cheat_level = NumSegmentEasy - 1;
						}
						seg = Resources.Load<GameObject> ("SegmentManage/" + levelName + "/" + levelName + "_Easy_" + EX_Function.instance._cheat_level.ToString ());
					} else if (gamemode == (int)GameDefineConst.enumGameMode.GAME_MODE_MEDIUM) {
						if (EX_Function.instance._cheat_level >= NumSegmentMedium - 1) {
							EX_Function.instance._cheat_level = NumSegmentMedium - 1;
						}
						seg = Resources.Load<GameObject> ("SegmentManage/" + levelName + "/" + levelName + "_Normal_" + EX_Function.instance._cheat_level.ToString ());
					} else {
						if (EX_Function.instance._cheat_level >= NumSegmentHard - 1) {
							EX_Function.instance._cheat_level = NumSegmentHard - 1;
						}
						seg = Resources.Load<GameObject> ("SegmentManage/" + levelName + "/" + levelName + "_Hard_" + EX_Function.instance._cheat_level.ToString ());
					}
					isadd = true;
				} else if (num_easy > 0) {
					if (NumSegmentEasy > 0) {
						// Integer Random.Range excludes its maximum, so NumSegmentEasy = 4 yields
						// 1, 2 or 3.
						int seg_index_easy = Random.Range (1, NumSegmentEasy);
						seg = Resources.Load<GameObject> ("SegmentManage/" + levelName + "/" + levelName + "_Easy_" + seg_index_easy.ToString ());
						isadd = true;
						num_easy--;
					}
				} else if (num_normal > 0) {
					if (NumSegmentMedium > 0) {
						int seg_index_normal = Random.Range (1, NumSegmentMedium);
						seg = Resources.Load<GameObject> ("SegmentManage/" + levelName + "/" + levelName + "_Normal_" + seg_index_normal.ToString ());
						isadd = true;
						num_normal--;
					}
				} else if (num_hard > 0) {
					if (NumSegmentHard > 0) {
						int seg_index_hard = Random.Range (1, NumSegmentHard);
						seg = Resources.Load<GameObject> ("SegmentManage/" + levelName + "/" + levelName + "_Hard_" + seg_index_hard.ToString ());
						isadd = true;
						num_hard--;
					}
				} else {
					// Reached once every quota is spent, and the slot gets a start-segment filler.
					seg = segmentStart;
					isadd = true;
				}
			} else {
				seg = segmentStart;
				isadd = true;
			}
			if (isadd) {
				isadd = false;
				
				// Resources.Load returns null for a missing prefab. In that case the slot is only
				// logged and posx does not move.
				if (seg != null) {
					GameObject placedSeg = LoadSegment (seg, posx, posy);
					currentSeg.Add (placedSeg);
				
					// Width is read from the prefab's children, not from the placed copy. first is
					// the left edge of the isStart child's renderer minus 0.1, last is the right
					// edge of the isEnd child's renderer plus 0.1, and 1.2 is added per
					// numTypeExp. For example, start and end children at x 0 and x 10, both 2
					// wide, with numTypeExp 1, give -1.1, 11.1 and a width of 13.4. With no
					// markers, the width is 0.
					numTypeExp = 0;
					for (int child = 0; child < seg.transform.childCount; child++) {
						Transform childTrans = seg.transform.GetChild (child);
						ObjectController objScript = childTrans.GetComponent<ObjectController> ();
						if (objScript != null && objScript.isStart == true) {
							first = childTrans.position.x - childTrans.GetComponentInChildren<Renderer> ().bounds.size.x / 2 + (-0.1f);
						}
						if (objScript != null && objScript.isEnd == true) {
							last = childTrans.position.x + childTrans.GetComponentInChildren<Renderer> ().bounds.size.x / 2 + (0.1f); 
							numTypeExp = objScript.numTypeExp;
						}
					}

					add = last - first + numTypeExp * 1.2f;
					lastWidth = add;	
					posx = posx + add;
					// Only children tagged Recycle become bins. Each one starts its looping idle
					// animation at 1.5x speed and is appended to all three lists at the same
					// index.
					TrashController[] recyleScript = placedSeg.GetComponentsInChildren<TrashController> ();
					for (int i = 0; i < recyleScript.Length; i++) {
						if (recyleScript [i].tag.Equals ("Recycle")) {
							currentRecycle.Add (recyleScript [i].gameObject);
							Spine.Unity.SkeletonAnimation anim = recyleScript [i].gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation> ();
							// The returned entry is kept so that SetActiveCollectTrash and
							// OnCompleted can tell which animation each bin is playing.
							Spine.TrackEntry entry = anim.state.SetAnimation (0, GameDefineConst.RECYCLE_BIN_ANIM_IDLE, true);
							// A handler is added for each bin; OnCompleted finds the bin by the
							// entry that completed.
							anim.state.Complete += OnCompleted;
							anim.timeScale = 1.5f;
							recycleAnim.Add (anim);
							currentAnimEntry.Add (entry);
						}
					}
				} else {
					Debug.Log ("countadd: " + countadd + "--numSeg: " + num_seg_total);
				}
			}
		}
		// Home x is the midpoint of the last segment placed, plus 5. For example, posx=100 and
		// lastWidth=20 give 95.
		PlayerController.player.SetHomePosX (posx - lastWidth / 2 + 5);

	}

	/// <summary>
	/// When a bin's jump animation ends, that bin returns to looping idle.
	/// </summary>
	void OnCompleted(Spine.TrackEntry trackEntry)
	{
		if (trackEntry.animation.Name.Equals (GameDefineConst.RECYCLE_BIN_ANIM_JUMP)) {
			// The bin is found by reference: the completed entry is the one stored when its jump
			// began.
			int index = currentAnimEntry.IndexOf (trackEntry);
			currentAnimEntry [index] = recycleAnim [index].state.SetAnimation (
				0, GameDefineConst.RECYCLE_BIN_ANIM_IDLE, true);
		}
	}

	GameObject LoadSegment(GameObject seg, float x, float y){
		// Instantiates the prefab at (x, y, 0) and returns the copy, which the caller adds to
		// currentSeg.
		GameObject gObject = Object.Instantiate (seg);
		gObject.transform.position = new Vector3 (x, y, 0);
		return gObject;
	}

	/// <summary>
	/// Polls the request once per frame until it is done, then instantiates the asset at (x, y, 0)
	/// without returning it.
	/// </summary>
	IEnumerator AsyncLoadSegmentCorotine(string path ,float x, float y){
		ResourceRequest request = Resources.LoadAsync<GameObject> (path);
		while (!request.isDone) {
			yield return null;
		}
		GameObject gObject = Object.Instantiate (request.asset as GameObject);
		gObject.transform.position = new Vector3 (x, y, 0);
	}

	/// <summary>
	/// Returns the index of the bin with the smallest x strictly greater than pos.x, or -1 if no
	/// bin lies ahead. For example, bins at x 5, 12 and 20 with pos.x 8 give the bin at 12.
	/// </summary>
	public int GetIndexNearChar(Vector3 pos){
		int index = -1;
		// minDis holds the smallest qualifying bin x found so far, starting from int.MaxValue.
		float minDis = int.MaxValue;

		for (int i = 0; i < currentRecycle.Count; i++) {
			if (currentRecycle [i].transform.position.x < minDis) {
				if (currentRecycle [i].transform.position.x > pos.x) {
					minDis = currentRecycle [i].transform.position.x;
					index = i;
				}				
			}
		}

		return index;
	}

	/// <summary>
	/// Collecting into the same bin again raises the combo, and another bin resets it to 1. The
	/// sound is SFX_SCORE_X1 + comboNum - 1, so a third collection in a row plays X1 + 2.
	/// </summary>
	public void SetActiveCollectTrash(int index){
		//Play Sound
		if (recycleIndexOld == -1) {
			comboNum++;
		} else if (recycleIndexOld == index) {
			comboNum++;
		} else {
			comboNum = 1;
		}
		SoundManager.soundManager.PlaySound (GameDefineConst.SFX_SCORE_X1 + comboNum -1, 1);

		recycleIndexTarget = index;
		recycleIndexOld = recycleIndexTarget;

		// The jump starts only from idle, so collecting during a jump does not restart it. The
		// jump does not loop, so its Complete event lets OnCompleted switch the bin back to idle.
		if (currentAnimEntry [index].animation.name.Equals (GameDefineConst.RECYCLE_BIN_ANIM_IDLE)) {
			currentAnimEntry [index] = recycleAnim [index].state.SetAnimation (0, GameDefineConst.RECYCLE_BIN_ANIM_JUMP, false);		}
	}

	/// <summary>
	/// index follows the order of the bin lists, as returned by GetIndexNearChar.
	/// </summary>
	public Vector3 GetRecyclePos(int index){
		return currentRecycle [index].transform.position;
	}

	/// <summary>
	/// Adds up the segments of all three difficulties in the mode's row of the level's sheet, and
	/// returns 0 for an unknown level.
	/// </summary>
	int GetNumSegmentInLevel(int map, int mode){
		int seg = 0;
		if (map == GameDefineConst.GAME_LEVEL_SAPA) {
			seg += GameDesign.Instance._FileLevelDesign._SheetSapa._propertyDetail [mode].SegEasy;
			seg += GameDesign.Instance._FileLevelDesign._SheetSapa._propertyDetail [mode].SegMedium;
			seg += GameDesign.Instance._FileLevelDesign._SheetSapa._propertyDetail [mode].SegHard;
		} else if (map == GameDefineConst.GAME_LEVEL_MEKONG) {
			seg += GameDesign.Instance._FileLevelDesign._SheetMekong._propertyDetail [mode].SegEasy;
			seg += GameDesign.Instance._FileLevelDesign._SheetMekong._propertyDetail [mode].SegMedium;
			seg += GameDesign.Instance._FileLevelDesign._SheetMekong._propertyDetail [mode].SegHard;
		} else if (map == GameDefineConst.GAME_LEVEL_HALONG) {
			seg += GameDesign.Instance._FileLevelDesign._SheetHaLong._propertyDetail [mode].SegEasy;
			seg += GameDesign.Instance._FileLevelDesign._SheetHaLong._propertyDetail [mode].SegMedium;
			seg += GameDesign.Instance._FileLevelDesign._SheetHaLong._propertyDetail [mode].SegHard;
		} else if (map == GameDefineConst.GAME_LEVEL_HANOI) {
			seg += GameDesign.Instance._FileLevelDesign._SheetHaNoi._propertyDetail [mode].SegEasy;
			seg += GameDesign.Instance._FileLevelDesign._SheetHaNoi._propertyDetail [mode].SegMedium;
			seg += GameDesign.Instance._FileLevelDesign._SheetHaNoi._propertyDetail [mode].SegHard;
		} else if (map == GameDefineConst.GAME_LEVEL_HCM) {
			seg += GameDesign.Instance._FileLevelDesign._SheetHCM._propertyDetail [mode].SegEasy;
			seg += GameDesign.Instance._FileLevelDesign._SheetHCM._propertyDetail [mode].SegMedium;
			seg += GameDesign.Instance._FileLevelDesign._SheetHCM._propertyDetail [mode].SegHard;
		}
		return seg;
	}

	/// <summary>
	/// Returns one difficulty's count, with segtype 0 for easy, 1 for medium and 2 for hard. An
	/// unknown level or segtype gives 0.
	/// </summary>
	int GetNumSegmentTypeInLevel(int map, int mode, int segtype){
		int seg = 0;
		if (map == GameDefineConst.GAME_LEVEL_SAPA) {
			if (segtype == 0) {
				seg += GameDesign.Instance._FileLevelDesign._SheetSapa._propertyDetail [mode].SegEasy;
			} else if (segtype == 1) {
				seg += GameDesign.Instance._FileLevelDesign._SheetSapa._propertyDetail [mode].SegMedium;
			} else if (segtype == 2) {
				seg += GameDesign.Instance._FileLevelDesign._SheetSapa._propertyDetail [mode].SegHard;
			}
		} else if (map == GameDefineConst.GAME_LEVEL_MEKONG) {
			if (segtype == 0) {
				seg += GameDesign.Instance._FileLevelDesign._SheetMekong._propertyDetail [mode].SegEasy;
			} else if (segtype == 1) {
				seg += GameDesign.Instance._FileLevelDesign._SheetMekong._propertyDetail [mode].SegMedium;
			} else if (segtype == 2) {
				seg += GameDesign.Instance._FileLevelDesign._SheetMekong._propertyDetail [mode].SegHard;
			}
		} else if (map == GameDefineConst.GAME_LEVEL_HALONG) {
			if (segtype == 0) {
				seg += GameDesign.Instance._FileLevelDesign._SheetHaLong._propertyDetail [mode].SegEasy;
			} else if (segtype == 1) {
				seg += GameDesign.Instance._FileLevelDesign._SheetHaLong._propertyDetail [mode].SegMedium;
			} else if (segtype == 2) {
				seg += GameDesign.Instance._FileLevelDesign._SheetHaLong._propertyDetail [mode].SegHard;
			}
		} else if (map == GameDefineConst.GAME_LEVEL_HANOI) {
			if (segtype == 0) {
				seg += GameDesign.Instance._FileLevelDesign._SheetHaNoi._propertyDetail [mode].SegEasy;
			} else if (segtype == 1) {
				seg += GameDesign.Instance._FileLevelDesign._SheetHaNoi._propertyDetail [mode].SegMedium;
			} else if (segtype == 2) {
				seg += GameDesign.Instance._FileLevelDesign._SheetHaNoi._propertyDetail [mode].SegHard;
			}
		} else if (map == GameDefineConst.GAME_LEVEL_HCM) {
			if (segtype == 0) {
				seg += GameDesign.Instance._FileLevelDesign._SheetHCM._propertyDetail [mode].SegEasy;
			} else if (segtype == 1) {
				seg += GameDesign.Instance._FileLevelDesign._SheetHCM._propertyDetail [mode].SegMedium;
			} else if (segtype == 2) {
				seg += GameDesign.Instance._FileLevelDesign._SheetHCM._propertyDetail [mode].SegHard;
			}
		}
		return seg;
	}

}

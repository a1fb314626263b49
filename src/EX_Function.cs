/*
 * Keeps game-wide settings, leaderboard user records and a level-cheat panel in a singleton
 * derived from PineGameObject. Awake sets the frame rate to 60 with vsync off. The first time
 * design data has not yet been loaded, it loads that data and marks the tutorial as needing to be
 * shown. User records are collected by AddUserRecord and then passed to LeaderBoardController by
 * AddUserProfileToUI, or passed on and removed by ClearListUserRecord. SetCheatPanel binds the
 * cheat panel and finds its level label by tag, and the arrow handlers keep the cheat level
 * between 0 and 49 while showing it counted from 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EX_Function : PineGameObject
{
    public static EX_Function instance;

    [HideInInspector]
    public bool hasInitFirst = true;

    public bool _enable_cheat = false;
    public int _cheat_level = 0;
    public GameObject _cheat_panel_ref = null;
    public Text _level_text_ref = null;

    [HideInInspector]
    public bool musicEnable = true;
    [HideInInspector]
    public bool soundEnable = true;
    [HideInInspector]
    public bool notifyEnable = true;

    [HideInInspector]
    public int gameLevel;
    [HideInInspector]
    public int gameMode;
    [HideInInspector]
    public int highScore;
    [HideInInspector]
    public bool gameOver;
    [HideInInspector]
    public List<UserRecords> ListUserRecord;
    [HideInInspector]
    public AsyncOperation loading_progress = null;

    public bool _need_show_tutorial = false;
    protected override void Awake()
    {
        this.CreateSingleton(ref instance, true, true);
        ListUserRecord = new List<UserRecords>();
        // Vsync is turned off because Unity ignores targetFrameRate while vSyncCount is above
        // zero.
        if (Application.targetFrameRate != 60)
        {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 60;
        }
        // _hasLoadAll stops the data from loading again, so only the Awake that performs the load
        // sets _need_show_tutorial; TutorialController clears it when the tutorial closes.
        if (!GameDesign.Instance._hasLoadAll)
        {
            GameDesign.Instance.SetPathLoad("Design/");
            GameDesign.Instance.LoadAllData();
            _need_show_tutorial = true;
        }
    }

    #region StartEffectSun
    /// <summary>
    /// Plays the particle system 3 to 9 times, since the int Range excludes 10. Each play waits for
    /// duration plus the largest start lifetime before stopping, so that the last particles can
    /// finish: a duration of 5 and a lifetime of 2 give a 7 second play.
    /// </summary>
    public IEnumerator StartEffectSun(ParticleSystem SunEff)
    {
        int number_of_sun = UnityEngine.Random.Range(3, 10);
        while (number_of_sun > 0)
        {
            // The pause between plays is 15 to 24 whole seconds, since the int Range excludes 25.
            float delay_time = UnityEngine.Random.Range(15, 25);
            SunEff.Play(true);
            yield return new WaitForSeconds(SunEff.main.duration + SunEff.main.startLifetime.constantMax);
            SunEff.Stop(true);
            number_of_sun -= 1;
            yield return new WaitForSeconds(delay_time);
        }
        yield return null;
    }
    #endregion StartEffectSun

    #region For UserInfomation
    /// <summary>
    /// Plain data for one leaderboard row; isMe decides which LeaderBoardController call
    /// AddUserProfileToUI makes.
    /// </summary>
    public class UserRecords
    {
        public string Name;
        public long Score;
        public int Rank;
        public string UserID;
        public bool isMe;
    }

    public void AddUserRecord(UserRecords user)
    {
        ListUserRecord.Add(user);
    }

    /// <summary>
    /// Builds a record from the parts and adds it through the other overload.
    /// </summary>
    public void AddUserRecord(string userID, string name, long score, int rank, bool me)
    {
        UserRecords userRecord = new UserRecords();
        userRecord.UserID = userID;
        userRecord.Name = name;
        userRecord.Score = score;
        userRecord.Rank = rank;
        userRecord.isMe = me;
        AddUserRecord(userRecord);
    }
	#endregion For UserInfomation

    #region Cheat Function
    public void SetCheatPanel(GameObject cheatPanel)
    {
        _cheat_panel_ref = cheatPanel;
        if (_cheat_panel_ref != null)
        {
            // Only direct children are searched, and if several carry the LevelText tag, the last
            // one found becomes the label.
            for (int i = 0; i < cheatPanel.transform.childCount; i++)
            {
                Transform child = cheatPanel.transform.GetChild(i);
                if (child != null && (child.gameObject.tag).Equals("LevelText"))
                {
                    _level_text_ref = child.GetComponent<Text>();
                }
            }
            // Applies the current flag again, so a newly bound panel's visibility and label match
            // the cheat state.
            EnableCheat(_enable_cheat);
        }
    }

    /// <summary>
    /// Called with no argument, this flips the cheat state.
    /// </summary>
    public void EnableCheat()
    {
        EnableCheat(!_enable_cheat);
    }
    public void EnableCheat(bool enable_cheat = true)
    {
        _enable_cheat = enable_cheat;
        if (_cheat_panel_ref != null)
        {
            _cheat_panel_ref.SetActive(_enable_cheat);
            // The label counts from 1: a _cheat_level of 0 shows "1".
            _level_text_ref.text = (_cheat_level + 1).ToString();
        }
    }

    public void OnLeftButtonCheatClick()
    {
        _cheat_level -= 1;
        if (_cheat_level < 0)
        {
            _cheat_level = 0;
        }
        _level_text_ref.text = (_cheat_level + 1).ToString();
    }

    public void OnRightButtonCheatClick()
    {
        _cheat_level += 1;
        // The clamp keeps the level between 0 and 49, so the label runs from 1 to 50.
        if (_cheat_level > 49)
        {
            _cheat_level = 49;
        }
        _level_text_ref.text = (_cheat_level + 1).ToString();
    }
    #endregion Level Cheat

    #region Profile Supervision
    public void ClearListUserRecord()
    {
        // Walks backward, so that removing an entry does not shift the indices still to be
        // visited.
        for (int i = ListUserRecord.Count - 1; i >= 0; i--)
        {
            LeaderBoardController.instance.ClearUserInfo(ListUserRecord[i]);
            ListUserRecord.Remove(ListUserRecord[i]);
        }
    }

    public void AddUserProfileToUI()
    {
        for (int i = 0; i < ListUserRecord.Count; i++)
        {
            // The player's own record goes to AddMyInfo, and every other record is added as a new
            // user.
            if (ListUserRecord[i].isMe)
                LeaderBoardController.instance.AddMyInfo(ListUserRecord[i]);
            else
                LeaderBoardController.instance.AddNewUser(ListUserRecord[i], false);
        }
    }
    #endregion Profile Supervision
}

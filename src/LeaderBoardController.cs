/*
 * Shows a leaderboard panel for one map and difficulty mode. It fades the panel in and out, shows
 * a loading spinner, and fills a scroll list with player rows. LeaderBoardInit opens the panel,
 * finds the mode buttons and the list container by object name, then calls LeaderBoardLoad.
 * LeaderBoardLoad reports the saved score and loads scores and user profiles through GoogleService
 * and EX_Function. Public methods AddNewUser, AddMyInfo and ClearUserInfo build and remove the
 * rows. mapCur and modeCur select the leaderboard entry at index map * 3 + mode. LeaderBoardInit
 * must run before the mode and row methods, because it fills ButtonMode and UserContent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Pine.Unity;

public class LeaderBoardController : MonoBehaviour
{
    public static LeaderBoardController instance;
    public GameObject LeaderboardScence;
    /// <summary>
    /// One highlight image per map. Only the entry whose index equals the opened map gets alpha 1;
    /// the others get alpha 0.
    /// </summary>
    public GameObject[] MapCurrent;
    public GameObject userInfo;
    public GameObject myInfo;
    public RectTransform panelScroll;
    public RectTransform parentPanel;
    public RectTransform loadingWaiting;

    private Canvas canvascomponent;
    private CanvasGroup cvGroup;
    private CanvasScaler cvScale;

    private Button[] ButtonMode;
    private Button[] ButtonModeNoneActive;
    private RectTransform UserContent;
    /// <summary>
    /// Set from the record count when a load starts. For example, 10 records give (10 - 6) * 35 =
    /// 140, and 6 or fewer give zero or a negative value.
    /// </summary>
    private float maxScroll;
    private int mapCur, modeCur;
    private SkeletonGraphic loadingAnim;
    private Image loadingWaitingImg;
    private CanvasGroup loadingcv;
    /// <summary>
    /// Each flag holds the direction of the latest fade. A running fade coroutine checks it every
    /// frame and stops when a newer call sets the opposite direction.
    /// </summary>
    private bool loadingFadeIn, panelFadeIn;

    private static System.Action<bool> rs;

    /// <summary>
    /// Starts the panel hidden and ignoring input (alpha 0, no raycasts, sorting order 1). It also
    /// starts the spinner fully transparent, so nothing shows until LeaderBoardInit runs.
    /// </summary>
    private void Awake()
    {
        instance = this;
        canvascomponent = LeaderboardScence.GetComponent<Canvas>();
        cvGroup = LeaderboardScence.GetComponent<CanvasGroup>();
        cvGroup.blocksRaycasts = false;
        cvGroup.alpha = 0;
        canvascomponent.sortingOrder = 1;
        ButtonMode = new Button[3];
        ButtonModeNoneActive = new Button[3];
        maxScroll = 0;

        loadingWaitingImg = loadingWaiting.GetComponent<Image>();
        loadingWaitingImg.raycastTarget = false;
        loadingcv = loadingWaiting.GetComponent<CanvasGroup>();
        loadingcv.alpha = 0;
        loadingAnim = loadingWaiting.GetComponentInChildren<SkeletonGraphic>();
        Color animcl = loadingAnim.color;
        animcl.a = 0;
        loadingAnim.color = animcl;
    }

    /// <summary>
    /// Builds an analytics label from the map prefix and mode suffix, so map 1 and mode 2 give
    /// "Mekong_hard". A map or mode outside the listed cases adds nothing to its part of the label.
    /// </summary>
    public void LogShowLeaderboard(int map, int mode)
    {
        string s = string.Empty;
        switch (map)
        {
            case 0:
            s = "Sapa_";
            break;
            case 1:
            s = "Mekong_";
            break;
            case 2:
            s = "Halong_";
            break;
            case 3:
            s = "Hanoi_";
            break;
            case 4:
            s = "HCM_";
            break;
        }
        switch (mode)
        {
            case 0:
            s = s + "easy";
            break;
            case 1:
            s = s + "normal";
            break;
            case 2:
            s = s + "hard";
            break;
        }
        FirebaseManager._this.LogEvent("show_leaderboard", s, string.Empty);
    }

    /// <summary>
    /// Opens the panel for a map. The starting mode comes from the menu, and the panel then fades
    /// in while it scales up from zero.
    /// </summary>
    public void LeaderBoardInit(int map)
    {
        SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7f);
        mapCur = map;
        modeCur = MenuScrollController.instance.GetModeCurrent(mapCur);
        cvGroup.blocksRaycasts = true;

        canvascomponent.sortingOrder = 0;
        cvGroup.alpha = 0;

        // Buttons are matched by exact object name. Index 0 to 2 pairs each active button with its
        // inactive twin, and En_DisableButton relies on that pairing.
        foreach (Button obj in LeaderboardScence.GetComponentsInChildren<Button>())
        {
            if (obj.name.Equals("Normal"))
            {
                ButtonMode[0] = obj;
            }
            else if (obj.name.Equals("Hard"))
            {
                ButtonMode[1] = obj;
            }
            else if (obj.name.Equals("Superb"))
            {
                ButtonMode[2] = obj;
            }
            else if (obj.name.Equals("NormalNoneActive"))
            {
                ButtonModeNoneActive[0] = obj;
            }
            else if (obj.name.Equals("HardNoneActive"))
            {
                ButtonModeNoneActive[1] = obj;
            }
            else if (obj.name.Equals("SuperbNoneActive"))
            {
                ButtonModeNoneActive[2] = obj;
            }
        }

        // If several children are named "Content", the last one found becomes the list container.
        foreach (RectTransform obj in LeaderboardScence.GetComponentsInChildren<RectTransform>())
        {
            if (obj.name.Equals("Content"))
            {
                UserContent = obj;
            }
        }

        for (int i = 0; i < MapCurrent.Length; i++)
        {
            Image holderColor = MapCurrent[i].GetComponent<Image>();
            Color color = holderColor.color;
            if (i == map)
            {
                color.a = 1;
            }
            else
            {
                color.a = 0;
            }
            holderColor.color = color;
        }

        UpdateStatusButtonMode(modeCur);
        // Scale is set to one during the load and set back to zero afterwards. The fade coroutine
        // then tweens it from zero to one.
        parentPanel.localScale = Vector3.one;
        LeaderBoardLoad(mapCur, modeCur);
        parentPanel.localScale = Vector3.zero;
        StartCoroutine(LeaderBoardEffectFadeInOut(true));
        // Resets the scroll position so a reopened list starts at the top.
        UserContent.anchoredPosition = Vector2.zero;
    }

    private void Update()
    {
     
    }

    /// <summary>
    /// Shows exactly one mode as selected. curindex must be 0 to 2; any other value marks all three
    /// as unselected.
    /// </summary>
    private void UpdateStatusButtonMode(int curindex)
    {
        for (int i = 0; i < 3; i++)
        {
            if (i != curindex)
            {
                En_DisableButton(false, i);
            }
            else
            {
                En_DisableButton(true, i);
            }
        }
    }

    /// <summary>
    /// Swaps visibility through each button's CanvasGroup alpha. The inactive twin can be clicked
    /// only while its mode is not selected.
    /// </summary>
    private void En_DisableButton(bool enable, int index)
    {
        if (enable)
        {
            ButtonMode[index].GetComponent<CanvasGroup>().alpha = 1;
            ButtonModeNoneActive[index].GetComponent<CanvasGroup>().alpha = 0;
        }
        else
        {
            ButtonMode[index].GetComponent<CanvasGroup>().alpha = 0;
            ButtonModeNoneActive[index].GetComponent<CanvasGroup>().alpha = 1;
        }
        ButtonModeNoneActive[index].interactable = !enable;
    }

    /// <summary>
    /// Tapping the mode that is already shown does nothing, so the same leaderboard is not
    /// reloaded.
    /// </summary>
    public void ModeUpdateTouch(int index)
    {
        if (modeCur != index)
        {
            modeCur = index;
            UpdateStatusButtonMode(index);
            LeaderBoardLoad(mapCur, modeCur);
            SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7f);
        }
    }

    /// <summary>
    /// Starts the spinner from alpha 0 and fades it in. It reports the saved score for this map and
    /// mode, then loads scores and profiles in nested callbacks, and the spinner fades out once the
    /// profiles are on screen.
    /// </summary>
    private void LeaderBoardLoad(int map, int mode)
    {
        Color animcl = loadingAnim.color;
        animcl.a = 0;
        loadingcv.alpha = 0;
        loadingAnim.color = animcl;
        StartCoroutine(LoadingEffectStart(true));
        // Three modes per map give the index into both the saved scores and the leaderboard sheet.
        // For example, map 2 and mode 1 give 7.
        int level = map * 3 + mode;
		EX_Function.instance.ClearListUserRecord();
        // The result of the score report is not waited for. The score load below starts at once.
        GoogleService._this.ReportScore( SaveDataController.instance.saveDetail.scoreLevelVer1[level], GameDesign.Instance._FileLeaderBoard._SheetiOS._propertyDetail[level].GG_Leaderboard_ID, delegate (bool success) {
            //bool success is delegate callback from receiving report user score as completed
        });
        GoogleService._this.LoadScore(GameDesign.Instance._FileLeaderBoard._SheetiOS._propertyDetail[level].GG_Leaderboard_ID, delegate (bool success) {
            GoogleService._this.LoadUsersProfile(EX_Function.instance.ListUserRecord, delegate (bool complete) {
                EX_Function.instance.AddUserProfileToUI();
                StartCoroutine(LoadingEffectStart(false));
            });
        });
        // Computed right after the list is cleared and the loads begin, so it uses whatever count
        // the list holds at this point.
        maxScroll = (EX_Function.instance.ListUserRecord.Count - 6) * 35;
        LogShowLeaderboard(map, mode);
    }

    /// <summary>
    /// Reports the saved score first and asks for the player's rank only inside the report
    /// callback. The rank request runs whether or not the report succeeded, and its success flag
    /// and rank go straight to the caller.
    /// </summary>
    public void GetLeaderBoardRank(int map, int mode, System.Action<bool, int> callback)
    {
        int i = map * 3 + mode;
        GoogleService._this.ReportScore(SaveDataController.instance.saveDetail.scoreLevelVer1[i], GameDesign.Instance._FileLeaderBoard._SheetiOS._propertyDetail[i].GG_Leaderboard_ID, delegate (bool success)
        {
            GoogleService._this.GetUserLeaderBoardRank(GameDesign.Instance._FileLeaderBoard._SheetiOS._propertyDetail[i].GG_Leaderboard_ID, delegate (bool isSuccess, int rank)
            {
                callback(isSuccess, rank);
            });
        });
    }

    /// <summary>
    /// Fades and scales the panel out. Input blocking and sorting order are reset only when the
    /// fade reaches zero.
    /// </summary>
    public void LeaderBoardClose()
    {
        SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7f);
        StartCoroutine(LeaderBoardEffectFadeInOut(false));
    }

    /// <summary>
    /// Each fade step runs once per frame rather than per second, so the fade-in (+0.08) takes
    /// about 13 frames and the fade-out (-0.05) about 20, whatever the frame rate. A newer fade
    /// stops an older one at its next step.
    /// </summary>
    IEnumerator LeaderBoardEffectFadeInOut(bool fadein)
    {
        panelFadeIn = fadein;
        if (fadein)
        {
            LeanTween.scale(parentPanel.gameObject, Vector3.one, 0.3f).setDelay(0.016f).setEaseInOutSine();
            while (cvGroup.alpha < 1 && panelFadeIn)
            {
                cvGroup.alpha += 0.08f;
                if (cvGroup.alpha >= 1)
                {
                    cvGroup.alpha = 1;
                }
                yield return null;
            }
        }
        else
        {
            LeanTween.scale(parentPanel.gameObject, Vector3.zero, 0.3f).setEaseInOutSine();
            while (cvGroup.alpha > 0 && !panelFadeIn)
            {
                cvGroup.alpha += -0.05f;
                if (cvGroup.alpha <= 0)
                {
                    cvGroup.alpha = 0;
                    // These restore the hidden state set in Awake. A fade-in that interrupts
                    // before alpha reaches zero leaves the panel open.
                    canvascomponent.sortingOrder = 1;
                    cvGroup.blocksRaycasts = false;
                }
                yield return null;
            }
          
        }
        yield return null;
    }

    /// <summary>
    /// If me is true, a pinned row is made under panelScroll and named "myInfo". A list row named
    /// "user_" plus the rank is then always added under UserContent, so me = true adds two rows. A
    /// rank of 0 is shown as "N/A".
    /// </summary>
    public void AddNewUser(EX_Function.UserRecords user, bool me)
    {
        if (me)
        {
            GameObject playerMee = GameObject.Instantiate(myInfo);
            playerMee.transform.SetParent(panelScroll.transform, false);
            Text[] ar = playerMee.GetComponentsInChildren<Text>();
            foreach (Text txt in ar)
            {
                if (txt.name.Equals("Rank"))
                {
                    if (user.Rank != 0)
                    {
                        txt.text = user.Rank.ToString();
                    }
                    else
                    {
                        txt.text = "N/A";
                    }

                }
                else if (txt.name.Equals("Name"))
                {
                    txt.text = user.Name;

                }
                else if (txt.name.Equals("Score"))
                {
                    txt.text = user.Score.ToString();
                }
            }
            playerMee.name = "myInfo";
        }
        {
            GameObject player = GameObject.Instantiate(userInfo);
            player.transform.SetParent(UserContent.transform, false);
            Text[] ar = player.GetComponentsInChildren<Text>();
            foreach (Text txt in ar)
            {
                if (txt.name.Equals("Rank"))
                {
                    if (user.Rank != 0)
                    {
                        txt.text = user.Rank.ToString();
                    }
                    else
                    {
                        txt.text = "N/A";
                    }

                }
                else if (txt.name.Equals("Name"))
                {
                    txt.text = user.Name;

                }
                else if (txt.name.Equals("Score"))
                {
                    txt.text = user.Score.ToString();
                }
            }
            // ClearUserInfo finds rows by this name. Two users with the same rank share a name,
            // and both would be removed.
            player.name = "user_" + (user.Rank).ToString();
        }
        
    }

    public void SetMyInfo(EX_Function.UserRecords me)
    {
    }

    /// <summary>
    /// Destroys every active row under the panel whose name matches this user's rank. Unity
    /// destroys the object at the end of the frame, not at once.
    /// </summary>
    public void ClearUserInfo(EX_Function.UserRecords user)
    {
        foreach (RectTransform obj in LeaderboardScence.GetComponentsInChildren<RectTransform>())
        {
            string info = "user_" + user.Rank.ToString();
            if (obj.name.Equals(info))
            {
               Object.Destroy(obj.gameObject);
                
            }
        }
    }

    /// <summary>
    /// Updates the first existing "myInfo" row and adds a list row for the user. With no such row,
    /// AddNewUser(user, true) creates both, so each call adds exactly one list row.
    /// </summary>
    public void AddMyInfo(EX_Function.UserRecords user)
    {
        bool found = false;
        foreach (RectTransform obj in LeaderboardScence.GetComponentsInChildren<RectTransform>())
        {
            if (obj.name.Equals("myInfo"))
            {
                found = true;
                Text[] ar = obj.GetComponentsInChildren<Text>();
                foreach (Text txt in ar)
                {
                    if (txt.name.Equals("Rank"))
                    {
                        if (user.Rank != 0)
                        {
                            txt.text = user.Rank.ToString();
                        }
                        else
                        {
                            txt.text = "N/A";
                        }

                    }
                    else if (txt.name.Equals("Name"))
                    {
                        txt.text = user.Name;

                    }
                    else if (txt.name.Equals("Score"))
                    {
                        txt.text = user.Score.ToString();
                        Debug.Log("score in array = " + user.Score.ToString());
                    }
                }
                AddNewUser(user, false);
                break;
            }
        }

        if (!found)
        {
            AddNewUser(user, true);
        }
    }

    /// <summary>
    /// The spinner's alpha follows the canvas group's alpha. The loading image blocks raycasts from
    /// the start of the fade-in until the fade-out reaches zero. A newer fade stops an older one
    /// at its next step.
    /// </summary>
    IEnumerator LoadingEffectStart(bool fadein)
    {
        loadingFadeIn = fadein;
        // The color is read once, so the spinner keeps its starting RGB and only its alpha
        // changes. At 0.1 per frame, each direction takes about 10 frames.
        Color animcl = loadingAnim.color;
        if (fadein)
        {
            loadingWaitingImg.raycastTarget = true;
            while (loadingcv.alpha < 1 && loadingFadeIn)
            {
                loadingcv.alpha += 0.1f;
                if (loadingcv.alpha >= 1)
                {
                    loadingcv.alpha = 1;
                }
                animcl.a = loadingcv.alpha;
                loadingAnim.color = animcl;
                yield return null;
            }
        }
        else
        {
            while (loadingcv.alpha > 0 && !loadingFadeIn)
            {
                loadingcv.alpha += -0.1f;
                if (loadingcv.alpha <= 0)
                {
                    loadingcv.alpha = 0;
                    loadingWaitingImg.raycastTarget = false;
                }
                animcl.a = loadingcv.alpha;
                loadingAnim.color = animcl;
                yield return null;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Public entry point for hiding the spinner from outside, for example when a load ends another
    /// way.
    /// </summary>
    public void DisableLeaderBoardUILoadingUI()
    {
        StartCoroutine(LoadingEffectStart(false));
    }
}

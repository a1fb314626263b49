/*
 * Drives the in-game score and life HUD and the start, win and lose overlays with their animated
 * result screen. EffectManagerInit resets the counters and plays the start banner, or opens the
 * tutorial instead. AddScore adds into four category sums, and RemoveLive shakes and fades one
 * life icon. For win or lose, SetEffectType picks a tagged Spine graphic, fades the overlay in and
 * calls ResultInit(false). When the banner's hold plays run out, a chain of coroutines counts each
 * category into totalScoreCount, saves any new best and sets _show_result_done, which lets
 * EffectManagerUpdate show the rank. Start must run ResultInit(true) first, because that call
 * caches every result element used later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pine.Unity;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class EffectManager : MonoBehaviour
{
    /// <summary>
    /// Set to this component in Awake, so other scripts reach the manager through the class.
    /// </summary>
    public static EffectManager effectManage;

    /// <summary>
    /// Values are cast to int and passed as type codes to SetEffectType and EffectClearDark, and
    /// are stored in effTypeCur.
    /// </summary>
    public enum enumEffectType
    {
        EFFECT_TYPE_NONE,
        EFFECT_TYPE_START,
        EFFECT_TYPE_YOU_LOSE,
        EFFECT_TYPE_YOU_WIN,
        EFFECT_TYPE_INTRO_STORY,
        EFFECT_TYPE_TUTORIAL
    };
    /// <summary>
    /// Overlay root holding the tagged Spine graphics; its CanvasGroup alpha is faded by
    /// EffectFillDark and EffectClearDark.
    /// </summary>
    public GameObject effectUI;

    /// <summary>
    /// The one Spine graphic SetEffectType enabled; the completion handlers, pause/play and the
    /// skip path all drive this graphic.
    /// </summary>
    private SkeletonGraphic effAnimCurrent;
    /// <summary>
    /// Set only by the win and lose branches; ResultInit(false), EffectResultStart and
    /// ResultSkipAnimation move it, so it must be set before any of them run.
    /// </summary>
    private RectTransform effAnimCurrent_rt;
    /// <summary>
    /// Hold plays of the looping banner still due before the result sequence starts: 2 for win and
    /// lose, 0 for start. A click is ignored while it is above zero.
    /// </summary>
    private int effHoldTime;

    /// <summary>
    /// Passed as int codes to AddScore to pick which category sum grows; only TRASH and ENEMY spawn
    /// a floating popup.
    /// </summary>
    public enum enumScoreTypeCollect
    {
        SCORE_COLLECT_TYPE_NORMAL,
        SCORE_COLLECT_TYPE_TRASH,
        SCORE_COLLECT_TYPE_ENEMY,
        SCORE_COLLECT_TYPE_BONUS
    }

    /// <summary>
    /// Result panel root; ResultInit finds its rows, totals, buttons and share panel by tag or
    /// name.
    /// </summary>
    public GameObject resultScence;
    public Animator resultLeaderBoardRankAnim;
    public Text leaderBoardRankText;
    public GameObject scorePlus;

    /// <summary>
    /// Hidden template cloned from scorePlus once per init; each popup is a further clone of it.
    /// </summary>
    GameObject scoreAdd;

    public GameObject live1;
    public GameObject live2;
    public GameObject live3;

    /// <summary>
    /// Life icons in order live1, live2, live3; RemoveLive indexes it by the count left after a
    /// loss.
    /// </summary>
    List<GameObject> livesCur;
    List<Coroutine> arrEffectScore;

    /// <summary>
    /// Running score shown in ItemDisplay during play; it is separate from the per-category sums.
    /// </summary>
    int ScoreInGame;
    int numLiveCurrent;
    /// <summary>
    /// Last type given to SetEffectType; EffectClearDark resets it to NONE, and ResultInit and
    /// ResultSkipAnimation read it to pick win or lose behaviour.
    /// </summary>
    int effTypeCur;
    RectTransform runScore;
    RectTransform trashScore;
    RectTransform enemyScore;
    RectTransform bonusScore;
    RectTransform totalScore;
    RectTransform totalScoreBest;
    RectTransform resultButton;
    RectTransform panelshare;
    RectTransform button_skip_ref;
    Text totalScoreDisplay;
    Text totalScoreBestDisplay;
    Text bonusPer;

    public Text ItemDisplay;

    /// <summary>
    /// Total as counted up on the result screen; each counting coroutine adds its step to it, and
    /// the skip path sets it to the full sum.
    /// </summary>
    int totalScoreCount;
    /// <summary>
    /// Per-category sums filled by AddScore; ResultInit recomputes bonusSC from the player's
    /// position and overwrites it.
    /// </summary>
    int runSC;
    int trashSC;
    int enemySC;
    int bonusSC;

    public ParticleFinishController fireWorkParticle;
    public Sprite[] imgShareArray;
    Image imgShare;

    /// <summary>
    /// Becomes true once the result layout is final, through the counting chain or the skip; it
    /// gates both the rank display and further skip clicks.
    /// </summary>
    bool _show_result_done;
    int _leader_board_rank;
    bool _is_show_leader_board_rank;

    void Awake()
    {
        effectManage = this;
    }

    // Use this for initialization
    void Start()
    {
        ResultInit(true);
    }

    /// <summary>
    /// Must run before AddScore or RemoveLive, because it creates the popup template and the lives
    /// list those methods use.
    /// </summary>
    public void EffectManagerInit()
    {
        scoreAdd = Instantiate(scorePlus);
        // The clone's alpha is set to 0 so that the template itself stays invisible;
        // EffectAddScore raises the alpha on each copy.
        scoreAdd.GetComponentInChildren<CanvasGroup>().alpha = 0;

        arrEffectScore = new List<Coroutine>(0);

        livesCur = new List<GameObject>();

        livesCur.Add(live1);
        livesCur.Add(live2);
        livesCur.Add(live3);

        ScoreInGame = 0;

        SetCountText();

        numLiveCurrent = 3;

        // The tutorial branch leaves the start banner untouched. The start branch freezes the
        // banner at once with TimeScale 0, so it waits for SetAnimCurrentPlay.
        if (EX_Function.instance._need_show_tutorial)
        {
            SetEffectType((int)enumEffectType.EFFECT_TYPE_TUTORIAL);
        }
        else
        {
            SetEffectType((int)enumEffectType.EFFECT_TYPE_START);
            SetAnimCurrentPause();
        }

        runSC = 0;
        trashSC = 0;
        enemySC = 0;
        bonusSC = 0;
    }

    /// <summary>
    /// Polled from outside each frame. Nothing happens until the result is done and a rank above
    /// zero has arrived. The first call then writes the label: ranks 1 to 3 get fixed words and
    /// higher ranks their number. It also fires OnActive. Later calls fire OnActiveText on every
    /// call made while the animator sits in LeaderboardRank_Normal.
    /// </summary>
    public void EffectManagerUpdate()
    {
        if (_show_result_done
            && _leader_board_rank > 0)
        {
            if (_is_show_leader_board_rank == false)
            {
                if (_leader_board_rank == 1)
                {
                    leaderBoardRankText.text = "Nhất";
                }
                else if (_leader_board_rank == 2)
                {
                    leaderBoardRankText.text = "Nhì";
                }
                else if (_leader_board_rank == 3)
                {
                    leaderBoardRankText.text = "Ba";
                }
                else
                {
                    leaderBoardRankText.text = _leader_board_rank.ToString();
                }

                resultLeaderBoardRankAnim.SetTrigger("OnActive");
                _is_show_leader_board_rank = true;
            }
            else if (resultLeaderBoardRankAnim.GetCurrentAnimatorStateInfo(0).IsName("LeaderboardRank_Normal"))
            {
                resultLeaderBoardRankAnim.SetTrigger("OnActiveText");
            }
        }
    }

    public void AddScore(int score)
    {
        ScoreInGame += score;
        SetCountText();
    }

    /// <summary>
    /// The type code picks the category sum. A code outside the four cases still raises ScoreInGame
    /// through the one-argument overload but lands in no category.
    /// </summary>
    public void AddScore(int score, int type, Vector3 pos, float height)
    {
        switch (type)
        {
            case (int)enumScoreTypeCollect.SCORE_COLLECT_TYPE_TRASH:
                trashSC += score;
                break;
            case (int)enumScoreTypeCollect.SCORE_COLLECT_TYPE_ENEMY:
                enemySC += score;
                break;
            case (int)enumScoreTypeCollect.SCORE_COLLECT_TYPE_NORMAL:
                runSC += score;
                break;
            case (int)enumScoreTypeCollect.SCORE_COLLECT_TYPE_BONUS:
                bonusSC += score;
                break;
        }
        AddScore(score);


        if (type == (int)enumScoreTypeCollect.SCORE_COLLECT_TYPE_TRASH || type == (int)enumScoreTypeCollect.SCORE_COLLECT_TYPE_ENEMY)
        {
            GameObject gotemp = Instantiate(scoreAdd);
            StartCoroutine(EffectAddScore(gotemp, score, pos, height));
        }
    }

    void SetCountText()
    {
        ItemDisplay.text = ScoreInGame.ToString();
    }

    /// <summary>
    /// Places the popup at pos and shows the score. For three frames it restarts three tweens from
    /// the popup's current values: a rise of 60 percent of height over 0.325 s, a fade over 0.975 s
    /// and a grow to full size over about 0.217 s. It then scales the popup to 2.25 over about 1.46
    /// s and destroys it when that tween completes.
    /// </summary>
    IEnumerator EffectAddScore(GameObject go, int score, Vector3 pos, float height)
    {
        Text scoretext = go.GetComponentInChildren<Text>();
        scoretext.text = score.ToString();
        go.transform.position = pos;

        float timehold = 0.65f;

        CanvasGroup canvas = go.GetComponentInChildren<CanvasGroup>();
        canvas.alpha = 1.2f;

        int count = 0;
        go.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
        while (count < 3)
        {
            // The target Y is taken from the world position plus 0.6 of height, while LeanTween
            // moves the local Y.
            LeanTween.moveLocalY(go, go.transform.position.y + height * 0.6f, timehold * 0.5f).setEaseOutQuart();
            LeanTween.alphaCanvas(canvas, 0.0f, timehold * 1.5f).setEaseInOutBack();
            LeanTween.scale(go, Vector3.one, timehold / 3).setEaseOutBack();
            count++;
            yield return null;
        }
        LeanTween.scale(go, new Vector3(2.25f, 2.25f, 1.0f), timehold * 2.25f).setEaseOutBack().setOnComplete(() =>
        {
            Destroy(go);
        });


        yield return new WaitForSeconds(timehold * 2);
    }

    /// <summary>
    /// Decrements first, so the index is the icon just lost: with 3 lives the first hit animates
    /// livesCur[2], which is live3. Returns true while lives remain. When the count reaches 0 it
    /// animates livesCur[0] and returns false.
    /// </summary>
    public bool RemoveLive()
    {
        numLiveCurrent -= 1;
        if (numLiveCurrent > 0)
        {
            // The hurt state is skipped when the character is already stunned.
            if (PlayerController.player.GetcharState() != (int)PlayerController.enumCharState.CHARACTER_STATE_STUN)
                PlayerController.player.SetState((int)PlayerController.enumCharState.CHARACTER_STATE_STUN);
            StartCoroutine(EffectRemoveLive(livesCur[numLiveCurrent]));

            return true;
        }
        else
        {
            StartCoroutine(EffectRemoveLive(livesCur[numLiveCurrent]));
            return false;
        }
    }

    /// <summary>
    /// Jitters the icon for 15 frames by whole-unit offsets from -10 to 9, since the integer
    /// Random.Range excludes its maximum. It then grows the icon to 3.5 times and fades it out over
    /// 0.8 s, and waits 1 s. The icon is never restored here.
    /// </summary>
    IEnumerator EffectRemoveLive(GameObject go)
    {
        Vector3 pos = go.transform.position;
        int timecount = 15;

        while (timecount > 0)
        {
            timecount--;
            int rx = UnityEngine.Random.Range(-10, 10);
            int ry = UnityEngine.Random.Range(-10, 10);
            go.transform.position = pos + new Vector3(rx, ry, 0);
            yield return null;
        }

        float timehold = 0.5f;
        LeanTween.scale(go, new Vector3(3.5f, 3.5f, 1f), timehold * 1.6f).setEaseInOutBack();
        CanvasGroup canvas = go.GetComponentInChildren<CanvasGroup>();
        LeanTween.alphaCanvas(canvas, 0.0f, timehold * 1.6f).setEaseInOutBack();
        yield return new WaitForSeconds(timehold * 2f);
    }

    /// <summary>
    /// Each branch enables only the graphic with its tag and disables the rest, so effAnimCurrent
    /// ends up as the last matching child.
    /// </summary>
    public void SetEffectType(int type)
    {
        effTypeCur = type;
        switch (effTypeCur)
        {
            case (int)enumEffectType.EFFECT_TYPE_TUTORIAL:
                GameManager.gameManage.tutorial_controller.OnActive(true);
                break;
            case (int)enumEffectType.EFFECT_TYPE_START:
                 // The start banner plays once. Its completion fades the overlay out through
                 // StartAnimationState_End; effHoldTime 0 keeps clicks from counting as skips.
                 foreach (SkeletonGraphic anim in effectUI.GetComponentsInChildren<SkeletonGraphic>())
                {
                    if (anim.tag.Equals("animStart"))
                    {
                        anim.enabled = true;
                        effAnimCurrent = anim;
                        effAnimCurrent.AnimationState.SetAnimation(0, "animation", false);
                        effAnimCurrent.AnimationState.Complete += StartAnimationState_End;
                    }
                    else
                    {
                        anim.enabled = false;
                    }
                }

                effectUI.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
                effectUI.transform.GetComponent<CanvasGroup>().alpha = 1f;
                effHoldTime = 0;
                break;
            case (int)enumEffectType.EFFECT_TYPE_YOU_LOSE:

                // Random.Range with ints excludes the upper bound, so the +1 makes SFX_GAME_OVER4
                // a possible pick.
                int value_SFX = UnityEngine.Random.Range(GameDefineConst.SFX_GAME_OVER1, (GameDefineConst.SFX_GAME_OVER4 + 1));
                SoundManager.soundManager.PlaySound(value_SFX);
                SoundManager.soundManager.MusicPlay(GameDefineConst.BGM_GAME_LOSE, 1, true);
                effectUI.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
                effectUI.transform.GetComponent<CanvasGroup>().alpha = 0f;
                 foreach (SkeletonGraphic anim in effectUI.GetComponentsInChildren<SkeletonGraphic>())
                {
                    if (anim.tag.Equals("animLose"))
                    {
                        anim.enabled = true;
                        effAnimCurrent = anim;
                        effAnimCurrent.AnimationState.SetAnimation(0, "animation", false);
                        // Removing before adding leaves exactly one subscription, even when the
                        // lose effect is shown again.
                        effAnimCurrent.AnimationState.Complete -= LoseAnimationState_End;
                        effAnimCurrent.AnimationState.Complete += LoseAnimationState_End;
                        effAnimCurrent_rt = effAnimCurrent.gameObject.GetComponent<RectTransform>();
                    }
                    else
                    {
                        anim.enabled = false;
                    }
                }
                // This runs after the loop on purpose: ResultInit(false) moves effAnimCurrent_rt
                // and scales effAnimCurrent, which the loop has just set.
                ResultInit(false);
                StartCoroutine(EffectFillDark(effectUI));
                effHoldTime = 2;
                break;
            case (int)enumEffectType.EFFECT_TYPE_YOU_WIN:
                SoundManager.soundManager.PlaySound(GameDefineConst.SFX_LEVEL_COMPLETE);
                SoundManager.soundManager.MusicPlay(GameDefineConst.BGM_GAME_WIN, 1, true);
                effectUI.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
                effectUI.transform.GetComponent<CanvasGroup>().alpha = 0f;
                  foreach (SkeletonGraphic anim in effectUI.GetComponentsInChildren<SkeletonGraphic>())
                {
                    if (anim.tag.Equals("animCompleted"))
                    {
                        anim.enabled = true;
                        effAnimCurrent = anim;
                        // The win banner starts with 01_appear. WinAnimationState_End then moves
                        // it to 02_active and counts down effHoldTime.
                        effAnimCurrent.AnimationState.SetAnimation(0, "01_appear", false);
                        effAnimCurrent.AnimationState.Complete -= WinAnimationState_End;
                        effAnimCurrent.AnimationState.Complete += WinAnimationState_End;
                        effAnimCurrent_rt = effAnimCurrent.gameObject.GetComponent<RectTransform>();
                    }
                    else
                    {
                        anim.enabled = false;
                    }
                }
                StartCoroutine(EffectFillDark(effectUI));
                effHoldTime = 2;
                // effTypeCur is already WIN at this point, so ResultInit(false) starts the
                // fireworks.
                ResultInit(false);
                break;
        }
    }

    /// <summary>
    /// With awake true, caches the result elements by tag or name and parks them off screen: rows
    /// left by 1.5 screen heights, totals and buttons half a screen height below, share panel a
    /// screen width to the right. Otherwise it resets them to those spots, puts the banner back at
    /// y 0 and full scale for EffectResultStart, and shows the screen.
    /// </summary>
    void ResultInit(bool awake)
    {
        // These resets run on both paths, so a new result screen never shows the previous rank or
        // starts from an old count.
        _is_show_leader_board_rank = false;
        _leader_board_rank = 0;
        totalScoreCount = 0;
        if (awake)
        {
            resultScence.transform.GetComponent<CanvasGroup>().alpha = 0f;
            foreach (RectTransform rt in resultScence.transform.GetComponentsInChildren<RectTransform>())
            {
                if (rt.tag.Equals("RunScore"))
                {
                    runScore = rt;
                    runScore.anchoredPosition = new Vector2(-Screen.height * 1.5f, runScore.anchoredPosition.y);
                }
                else if (rt.tag.Equals("TrashScore"))
                {
                    trashScore = rt;
                    trashScore.anchoredPosition = new Vector2(-Screen.height * 1.5f, trashScore.anchoredPosition.y);
                }
                else if (rt.tag.Equals("EnemyScore"))
                {
                    enemyScore = rt;
                    enemyScore.anchoredPosition = new Vector2(-Screen.height * 1.5f, enemyScore.anchoredPosition.y);
                }
                else if (rt.tag.Equals("BonusScore"))
                {
                    bonusScore = rt;
                    bonusScore.anchoredPosition = new Vector2(-Screen.height * 1.5f, bonusScore.anchoredPosition.y);
                    foreach(Text text in resultScence.transform.GetComponentsInChildren<Text>())
                    {
                        if(text.name.Equals("BonusScorePer"))
                        {
                            bonusPer = text;
                        }
                    }
                }
                else if (rt.tag.Equals("TotalScore"))
                {
                    totalScore = rt;
                    totalScore.anchoredPosition = new Vector2(totalScore.anchoredPosition.x, -Screen.height * 0.5f);
                    totalScoreDisplay = totalScore.GetComponentInChildren<Text>();
                }
                else if (rt.tag.Equals("TotalScoreBest"))
                {
                    totalScoreBest = rt;
                    totalScoreBest.anchoredPosition = new Vector2(totalScoreBest.anchoredPosition.x, -Screen.height * 0.5f);
                    totalScoreBestDisplay = totalScoreBest.GetComponentInChildren<Text>();
                }
                else if (rt.tag.Equals("ResultBt"))
                {
                    resultButton = rt;
                    resultButton.anchoredPosition = new Vector2(resultButton.anchoredPosition.x, -Screen.height * 0.5f);
                }
                else if (rt.tag.Equals("SkipButton"))
                {
                    button_skip_ref = rt;
                }
                else if (rt.name.Equals("panelShare"))
                {
                    panelshare = rt;
                    panelshare.anchoredPosition = new Vector2(Screen.width, panelshare.anchoredPosition.y);
                }
            }
            // Relies on the loop above having found panelShare; without that child, panelshare is
            // null here.
            foreach (Image img in panelshare.GetComponentsInChildren<Image>())
            {
                if (img.name.Equals("ImgShare"))
                {
                    imgShare = img.GetComponent<Image>();
                    imgShare.sprite = GetRandomImg();
                }
            }
            resultScence.SetActive(false);
        }
        else
        {
            _show_result_done = false;

            resultScence.SetActive(true);
            button_skip_ref.gameObject.SetActive(true);

            resultScence.transform.GetComponent<CanvasGroup>().alpha = 1f;

            runScore.anchoredPosition = new Vector2(-Screen.height * 1.5f, runScore.anchoredPosition.y);
            trashScore.anchoredPosition = new Vector2(-Screen.height * 1.5f, trashScore.anchoredPosition.y);
            enemyScore.anchoredPosition = new Vector2(-Screen.height * 1.5f, enemyScore.anchoredPosition.y);
            bonusScore.anchoredPosition = new Vector2(-Screen.height * 1.5f, bonusScore.anchoredPosition.y);
            totalScore.anchoredPosition = new Vector2(totalScore.anchoredPosition.x, -Screen.height * 0.5f);
            totalScoreBest.anchoredPosition = new Vector2(totalScoreBest.anchoredPosition.x, -Screen.height * 0.5f);
            resultButton.anchoredPosition = new Vector2(resultButton.anchoredPosition.x, -Screen.height * 0.5f);
            panelshare.anchoredPosition = new Vector2(Screen.width, panelshare.anchoredPosition.y);
            effAnimCurrent_rt.anchoredPosition = new Vector2(effAnimCurrent_rt.anchoredPosition.x, 0f);
            effAnimCurrent.transform.localScale = Vector3.one;

            // The integer Range gives -3 to 2, so the tilt is one of -12, -8, -4, 0, 4 or 8
            // degrees. 0 is replaced by -9, so the panel is always tilted. Rotate turns relative
            // to the current rotation.
            float rz = UnityEngine.Random.Range(-3, 3) * 4f;
            if (rz == 0)
            {
                rz = -9.0f;
            }
            panelshare.Rotate(new Vector3(panelshare.localRotation.x, panelshare.localRotation.y, rz));
            imgShare.sprite = GetRandomImg();

            if (effTypeCur == (int)enumEffectType.EFFECT_TYPE_YOU_WIN)
            {
                fireWorkParticle.Play();
            }
        }

        float playerposx = PlayerController.player.transform.position.x / PlayerController.player.GetHomePosX() * 100f;
        // Integer division truncates to a whole percent before it becomes a float. Example: x 45.37
        // of home 60 gives 75.6166, times 100 is 7561, divided by 100 is 75, so the label shows
        // "(75%)".
        float percentbonus = (int)(playerposx * 100f) / 100;
        bonusPer.text = "(" + percentbonus.ToString() + "%)";

        // The whole percent scales the bonus constant: 75 percent gives three quarters of it,
        // truncated to int. This replaces any bonus AddScore gathered.
        bonusSC = (int)(GameDefineConst.CACHE_SCORE_OF_BONUS * percentbonus / 100f);

        // Only the visible result path queries the leaderboard; the Start call just parks the
        // elements.
        if (!awake)
        {
            CheckLeaderBoardRank();
        }
    }

    /// <summary>
    /// Integer Random.Range excludes its maximum, so every array index can be picked; imgShareArray
    /// needs at least one sprite.
    /// </summary>
    Sprite GetRandomImg()
    {
        int id = UnityEngine.Random.Range(0, imgShareArray.Length);
        return imgShareArray[id];
    }

    IEnumerator AddFireParticle1()
    {
        int count = 100;
        while (count > 0)
        {
            float randomcir = UnityEngine.Random.Range(200 * 0.001f, 350 * 0.001f);
            count--;
            yield return new WaitForSeconds(randomcir);
        }
        yield return null;
    }

    /// <summary>
    /// With effHoldTime 2, 01_appear leads into one 02_active play. The first completion lowers the
    /// count to 1 and replays it. The second lowers it to 0, loops the banner and starts
    /// EffectResultStart. Later loop completions fail the count check, so the result sequence
    /// starts only once.
    /// </summary>
    private void WinAnimationState_End(Spine.TrackEntry trackEntry)
    {
        if (trackEntry.Animation.Name.Equals("01_appear"))
        {
            effAnimCurrent.AnimationState.SetAnimation(0, "02_active", false);
        }
        else if (trackEntry.Animation.Name.Equals("02_active") && effHoldTime > 0)
        {
            effHoldTime--;
            if (effHoldTime > 0)
            {
                effAnimCurrent.AnimationState.SetAnimation(0, "02_active", false);
            }
            else
            {
                effAnimCurrent.AnimationState.SetAnimation(0, "02_active", true);
                StartCoroutine(EffectResultStart());
            }
        }
    }

    /// <summary>
    /// The lose banner already starts on "animation", so its two hold plays run like the win case:
    /// replay once, then loop and start EffectResultStart.
    /// </summary>
    private void LoseAnimationState_End(Spine.TrackEntry trackEntry)
    {
        if (trackEntry.Animation.Name.Equals("01_appear"))
        {
            effAnimCurrent.AnimationState.SetAnimation(0, "02_active", false);
        }
        else if (trackEntry.Animation.Name.Equals("animation") && effHoldTime > 0)
        {
            effHoldTime--;
            if (effHoldTime > 0)
            {
                effAnimCurrent.AnimationState.SetAnimation(0, "animation", false);
            }
            else
            {
                effAnimCurrent.AnimationState.SetAnimation(0, "animation", true);
                StartCoroutine(EffectResultStart());
            }
        }
    }

    /// <summary>
    /// Fires when the start banner finishes. EffectClearDark fades the overlay away and then sets
    /// the player to normal play.
    /// </summary>
    public void StartAnimationState_End(Spine.TrackEntry trackEntry)
    {
        StartCoroutine(EffectClearDark(effectUI, (int)enumEffectType.EFFECT_TYPE_START));
    }

    /// <summary>
    /// The step grows by 0.4 each frame: the banner moves by 0.4, 0.8, 1.2 and so on from y 0 up to
    /// 230. That takes 34 frames, since 0.2·34·35 = 238 ≥ 230. Scale falls linearly from 1 to 0.6;
    /// at y 115 it is 0.8. The totals rise from minus half the screen height by the same growing
    /// step. The loop ends only when both have arrived.
    /// </summary>
    IEnumerator EffectResultStart()
    {
        float posy = 0f;
        float scale = 1f;
        float h = Screen.height / 2f;
        float py = effAnimCurrent_rt.anchoredPosition.y;

        float posyOld = py;

        bool endefftext = false;
        bool endeffanim = false;

        while (endefftext == false || endeffanim == false)
        {
            posy += 0.4f;
            float maxposy = 230f;
            if (py < maxposy)
            {
                py += posy;
                endeffanim = false;
                if (py >= maxposy)
                {
                    endeffanim = true;
                    py = maxposy;
                }
            }
            scale = 1f - ((py - posyOld) / (maxposy - posyOld)) * 0.4f;

            effAnimCurrent_rt.anchoredPosition = new Vector2(effAnimCurrent_rt.anchoredPosition.x, py);
            effAnimCurrent.transform.localScale = new Vector3(scale, scale, scale);

            float scorey = totalScore.anchoredPosition.y;
            if (scorey < 0)
            {
                scorey += posy;
                endefftext = false;
                if (scorey >= 0)
                {
                    endefftext = true;
                    scorey = 0;
                }
            }
            totalScore.anchoredPosition = new Vector2(totalScore.anchoredPosition.x, scorey);
            totalScoreBest.anchoredPosition = new Vector2(totalScoreBest.anchoredPosition.x, scorey);

            yield return null;
        }

        StartCoroutine(EffectCountingScore());
        yield return null;
    }

    IEnumerator EffectCountingScore()
    {
        // Rows slide in by a twenty-fifth of the screen width per frame. At 1920×1080 that is 76.8
        // units from -1620, which takes 22 frames.
        float speedx = Screen.width / 25f;
        // Integer division: a CACHE_SCORE_PER_SEC below 10 makes this 0, and the division in the
        // run counter then throws.
        int scoresps = ((int)GameDefineConst.CACHE_SCORE_PER_SEC) / 10;

        StartCoroutine(EffectCountingRunScore(runSC, scoresps, speedx));

        yield return null;
    }

    /// <summary>
    /// Slides the row to x 0, then counts up. The step starts at target / scoresps and shrinks by
    /// 0.75 while it exceeds scoresps·countDiv. For 5000 with scoresps 10: 500, 375, 281, 210, 157,
    /// 117, 87, 65, and the loop stops since 65 ≤ 80. That gives 77 frames, and the last frame
    /// takes back the 5 of overshoot. A target of 0 counts nothing.
    /// </summary>
    IEnumerator EffectCountingRunScore(int scoreTar, int scoresps, float speedx)
    {
        float posx = runScore.anchoredPosition.x;
        while (posx < 0)
        {
            posx += speedx;
            if (posx >= 0)
            {
                posx = 0;
            }
            runScore.anchoredPosition = new Vector2(posx, runScore.anchoredPosition.y);
            yield return null;
        }
        int score = 0;
        int scorespeed = scoreTar / scoresps;
        int countDiv = 1;
        while (scorespeed > scoresps * countDiv)
        {
            scorespeed = (int)(scorespeed * 0.75f);
            countDiv++;
        }

        if (scorespeed < 1)
            scorespeed = 1;

        Text runsc = runScore.transform.GetComponentInChildren<Text>();
        int countPlaySFX = 0;
        while (score < scoreTar)
        {
            score += scorespeed;
            totalScoreCount += scorespeed;
            if (score >= scoreTar)
            {
                totalScoreCount -= (score - scoreTar);
                score = scoreTar;
            }
            totalScoreDisplay.text = totalScoreCount.ToString();
            runsc.text = score.ToString();

            // Plays the tick on every third frame of counting, not on every step.
            countPlaySFX++;
            if (countPlaySFX > 2)
            {
                countPlaySFX = 0;
                SoundManager.soundManager.PlaySound((GameDefineConst.SFX_COUNTING_SCORE), 0.7f);
            }

            yield return null;
        }

        // Each category starts the next when done, so the rows appear strictly one after another.
        StartCoroutine(EffectCountingTrashScore(trashSC, scoresps, speedx));
        yield return null;
    }

    /// <summary>
    /// Same count-up as the run row but shrinking by 0.80 per round; it passes scoresps doubled to
    /// the enemy row.
    /// </summary>
    IEnumerator EffectCountingTrashScore(int scoreTar, int scoresps, float speedx)
    {
        float posx = trashScore.anchoredPosition.x;
        while (posx < 0)
        {
            posx += speedx;
            if (posx >= 0)
            {
                posx = 0;
            }
            trashScore.anchoredPosition = new Vector2(posx, trashScore.anchoredPosition.y);
            yield return null;
        }
        int score = 0;
        int scorespeed = scoreTar / scoresps;
        int countDiv = 1;
        while (scorespeed > scoresps * countDiv)
        {
            scorespeed = (int)(scorespeed * 0.80f);
            countDiv++;
        }

        if (scorespeed < 1)
            scorespeed = 1;

        Text trashsc = trashScore.transform.GetComponentInChildren<Text>();
        int countPlaySFX = 0;
        while (score < scoreTar)
        {
            score += scorespeed;
            totalScoreCount += scorespeed;
            if (score >= scoreTar)
            {
                totalScoreCount -= (score - scoreTar);
                score = scoreTar;
            }
            totalScoreDisplay.text = totalScoreCount.ToString();
            trashsc.text = score.ToString();

            countPlaySFX++;
            if (countPlaySFX > 2)
            {
                countPlaySFX = 0;
                SoundManager.soundManager.PlaySound((GameDefineConst.SFX_COUNTING_SCORE), 0.7f);
            }

            yield return null;
        }

        StartCoroutine(EffectCountingEnemyScore(enemySC, scoresps * 2, speedx));

        yield return null;
    }

    /// <summary>
    /// Receives twice the base rate and shrinks by 0.85. It doubles the rate again, so the bonus
    /// row works with four times the base.
    /// </summary>
    IEnumerator EffectCountingEnemyScore(int scoreTar, int scoresps, float speedx)
    {
        float posx = enemyScore.anchoredPosition.x;
        while (posx < 0)
        {
            posx += speedx;
            if (posx >= 0)
            {
                posx = 0;
            }
            enemyScore.anchoredPosition = new Vector2(posx, enemyScore.anchoredPosition.y);
            yield return null;
        }
        int score = 0;
        int scorespeed = scoreTar / scoresps;
        int countDiv = 1;
        while (scorespeed > scoresps * countDiv)
        {
            scorespeed = (int)(scorespeed * 0.85f);
            countDiv++;
        }

        if (scorespeed < 1)
            scorespeed = 1;

        Text enemysc = enemyScore.transform.GetComponentInChildren<Text>();
        int countPlaySFX = 0;
        while (score < scoreTar)
        {
            score += scorespeed;
            totalScoreCount += scorespeed;
            if (score >= scoreTar)
            {
                totalScoreCount -= (score - scoreTar);
                score = scoreTar;
            }
            totalScoreDisplay.text = totalScoreCount.ToString();
            enemysc.text = score.ToString();

            countPlaySFX++;
            if (countPlaySFX > 2)
            {
                countPlaySFX = 0;
                SoundManager.soundManager.PlaySound(GameDefineConst.SFX_COUNTING_SCORE, 0.7f);
            }

            yield return null;
        }

        StartCoroutine(EffectCountingBonusScore(bonusSC, scoresps * 2, speedx));

        yield return null;
    }

    /// <summary>
    /// Shrinks by 0.95. It then brings in the buttons at a fiftieth of the screen height per frame,
    /// which covers the half-height offset in 25 frames, and at 1.5 times the row speed.
    /// </summary>
    IEnumerator EffectCountingBonusScore(int scoreTar, int scoresps, float speedx)
    {
        float posx = bonusScore.anchoredPosition.x;
        while (posx < 0)
        {
            posx += speedx;
            if (posx >= 0)
            {
                posx = 0;
            }
            bonusScore.anchoredPosition = new Vector2(posx, bonusScore.anchoredPosition.y);
            yield return null;
        }
        int score = 0;
        int scorespeed = scoreTar / scoresps;
        int countDiv = 1;
        while (scorespeed > scoresps * countDiv)
        {
            scorespeed = (int)(scorespeed * 0.95f);
            countDiv++;
        }

        if (scorespeed < 1)
            scorespeed = 1;

        Text bonussc = bonusScore.transform.GetComponentInChildren<Text>();
        int countPlaySFX = 0;
        while (score < scoreTar)
        {
            score += scorespeed;
            totalScoreCount += scorespeed;
            if (score >= scoreTar)
            {
                totalScoreCount -= (score - scoreTar);
                score = scoreTar;
            }
            totalScoreDisplay.text = totalScoreCount.ToString();
            bonussc.text = score.ToString();

            countPlaySFX++;
            if (countPlaySFX > 2)
            {
                countPlaySFX = 0;
                SoundManager.soundManager.PlaySound(GameDefineConst.SFX_COUNTING_SCORE, 0.7f);
            }

            yield return null;
        }

        float speedy = Screen.height / 50f;
        StartCoroutine(EffectResultButtonInOut(true, speedx * 1.5f, speedy));

        yield return null;
    }

    /// <summary>
    /// With scrollin, the button rises to y 0 and the share panel moves left 30 units per frame
    /// from the screen width down to x 450. At width 1920 that takes 49 frames. The loop runs until
    /// both have stopped.
    /// </summary>
    IEnumerator EffectResultButtonInOut(bool scrollin, float speedx, float speedy)
    {
        if (scrollin == true)
        {           
            float posy = resultButton.anchoredPosition.y;
            float posx = panelshare.anchoredPosition.x;
            SoundManager.soundManager.PlaySound(GameDefineConst.SFX_SHARE, 0.7f);
            while (posy < 0 || posx > 450)
            {
                posy += speedy;
                posx -= 30;
                if (posy >= 0)
                {
                    posy = 0;
                }
                if (posx <= 450)
                {
                    posx = 450;
                }
                resultButton.anchoredPosition = new Vector2(resultButton.anchoredPosition.x, posy);
                panelshare.anchoredPosition = new Vector2(posx, panelshare.anchoredPosition.y);

                yield return null;
            }
        }
        else
        {
            float posy = resultButton.anchoredPosition.y;
            while (posy < 0)
            {
                posy += speedy;
                if (posy >= 0)
                {
                    posy = 0;
                }

                resultButton.anchoredPosition = new Vector2(resultButton.anchoredPosition.x, -posy);
                yield return null;
            }
        }

        // Each level has three mode slots: level 2 in mode 1 maps to index 7 in the score and
        // leaderboard tables.
        int level = (GameManager.gameManage.gameLevel * 3) + GameManager.gameManage.gameMode;
        // The best is replaced only when strictly exceeded. CheckLeaderBoardRank has already
        // compared the same four-way sum when the screen opened.
        if (totalScoreCount > GameManager.gameManage.newHighScore)
        {
            GameManager.gameManage.isNewHighScore = true;
            GameManager.gameManage.newHighScore = totalScoreCount;

            Debug.Log("index" + level);
            if (SaveDataController.instance != null)
            {
                SaveDataController.instance.saveDetail.scoreLevelVer1[level] = GameManager.gameManage.newHighScore;
                SaveDataController.instance.DataSave();
            }
        }

        totalScoreBestDisplay.text = GameManager.gameManage.newHighScore.ToString();

        ////Update for leaderboard rank
        _show_result_done = true;
        button_skip_ref.gameObject.SetActive(false);

        yield return null;
    }

    /// <summary>
    /// Raises alpha by 0.05 per frame, so a fade from 0 takes 20 frames. It then clamps at 1.
    /// </summary>
    IEnumerator EffectFillDark(GameObject go)
    {
        CanvasGroup cvg = go.GetComponent<CanvasGroup>();
        while (cvg.alpha < 1f)
        {
            cvg.alpha += 0.05f;
            if (cvg.alpha >= 1f)
            {
                cvg.alpha = 1f;
            }
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Marks no effect as current right away, then fades over up to 20 frames. At zero it parks the
    /// overlay at y -10000 and sets the player's game state that fits the type. The start type also
    /// launches the background sun effect.
    /// </summary>
    IEnumerator EffectClearDark(GameObject go, int type)
    {
        CanvasGroup cvg = go.GetComponent<CanvasGroup>();
        effTypeCur = (int)enumEffectType.EFFECT_TYPE_NONE;
        if (type == (int)enumEffectType.EFFECT_TYPE_YOU_WIN)
        {
            fireWorkParticle.Stop();
        }
        while (cvg.alpha > 0f)
        {
            cvg.alpha += -0.05f;
            if (cvg.alpha <= 0f)
            {
                cvg.alpha = 0f;
                cvg.GetComponent<RectTransform>().localPosition = new Vector3(0, -10000f, 0);
                if (type == (int)enumEffectType.EFFECT_TYPE_YOU_LOSE)
                {
                    PlayerController.player.SetGameState((int)PlayerController.enumgameState.GAME_STATE_NORMAL);  
                }
                if (type == (int)enumEffectType.EFFECT_TYPE_YOU_WIN)
                {
                    PlayerController.player.SetGameState((int)PlayerController.enumgameState.GAME_STATE_COMPLETED);    
                }
                if (type == (int)enumEffectType.EFFECT_TYPE_START)
                {
                    PlayerController.player.SetGameState((int)PlayerController.enumgameState.GAME_STATE_NORMAL);

                    StartCoroutine(GeneratorBG.bgGenerate.StartEffectSun());
                }
            }

            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Needs effAnimCurrent set; unlike SetAnimCurrentPlay, it has no null check.
    /// </summary>
    public void SetAnimCurrentPause()
    {
        effAnimCurrent.AnimationState.TimeScale = 0f;
    }

    public void SetAnimCurrentPlay()
    {
        if (effAnimCurrent != null && effAnimCurrent.AnimationState != null)
        effAnimCurrent.AnimationState.TimeScale = 1;
    }

    /// <summary>
    /// Acts only while the result sequence is running: the hold plays are used up, and the counting
    /// chain has not finished.
    /// </summary>
    public void OnResultPanelClick()
    {
        if (effHoldTime <=0 && _show_result_done == false)
        {
            ResultSkipAnimation();
            button_skip_ref.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// StopAllCoroutines halts every coroutine on this component, including the counting chain, the
    /// fades, popups and life effects. The method then writes the layout the chain would end with.
    /// The banner goes to y 220 at scale 0.6, and the texts show each category sum and their total.
    /// </summary>
    public void ResultSkipAnimation()
    {
        StopAllCoroutines();

        if (effTypeCur == (int)enumEffectType.EFFECT_TYPE_YOU_LOSE)
        {
            effAnimCurrent.AnimationState.SetAnimation(0, "animation", true);
        }
        else
        {
            effAnimCurrent.AnimationState.SetAnimation(0, "02_active", true);
        }

        effAnimCurrent_rt.anchoredPosition = new Vector2(0f, 220f);
        effAnimCurrent.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);

        runScore.anchoredPosition = new Vector2(0f, runScore.anchoredPosition.y);
        trashScore.anchoredPosition = new Vector2(0f, trashScore.anchoredPosition.y);
        enemyScore.anchoredPosition = new Vector2(0f, enemyScore.anchoredPosition.y);
        bonusScore.anchoredPosition = new Vector2(0f, bonusScore.anchoredPosition.y);
        totalScore.anchoredPosition = new Vector2(0f, 0f);
        totalScoreBest.anchoredPosition = new Vector2(0f, 0f);
        resultButton.anchoredPosition = new Vector2(0f, 0f);
        panelshare.anchoredPosition = new Vector2(450f, panelshare.anchoredPosition.y);

        float rz = UnityEngine.Random.Range(-3, 3) * 4f;
        if (rz == 0)
        {
            rz = -9.0f;
        }
        panelshare.Rotate(new Vector3(panelshare.localRotation.x, panelshare.localRotation.y, rz));
        imgShare.sprite = GetRandomImg();

        Text runsc = runScore.transform.GetComponentInChildren<Text>();
        runsc.text = runSC.ToString();
        Text trashsc = trashScore.transform.GetComponentInChildren<Text>();
        trashsc.text = trashSC.ToString();
        Text enemysc = enemyScore.transform.GetComponentInChildren<Text>();
        enemysc.text = enemySC.ToString();
        Text bonussc = bonusScore.transform.GetComponentInChildren<Text>();
        bonussc.text = bonusSC.ToString();
        // Sets the total directly to the category sum, so it no longer depends on how far the
        // counting got before the skip.
        totalScoreCount = runSC + trashSC + enemySC + bonusSC;

        int level = (GameManager.gameManage.gameLevel * 3) + GameManager.gameManage.gameMode;
        if (totalScoreCount > GameManager.gameManage.newHighScore)
        {
            GameManager.gameManage.isNewHighScore = true;
            GameManager.gameManage.newHighScore = totalScoreCount;

            if (SaveDataController.instance != null)
            {
                SaveDataController.instance.saveDetail.scoreLevelVer1[level] = GameManager.gameManage.newHighScore;
                SaveDataController.instance.DataSave();
            }
        }

        ////Update for leaderboard rank
        _show_result_done = true;

        Text totalscore = totalScore.transform.GetComponentInChildren<Text>();
        totalscore.text = totalScoreCount.ToString();

        totalScoreBestDisplay.text = GameManager.gameManage.newHighScore.ToString();
    }

    /// <summary>
    /// Sums the categories into a local that hides the field. On a new best it saves, logs and
    /// reports the score to the leaderboard for the level's index, and ignores the report result.
    /// It then asks for the player's rank. A successful callback stores the rank, and
    /// EffectManagerUpdate shows it; a failed one stores 0, so nothing is shown.
    /// </summary>
    public void CheckLeaderBoardRank()
    {
        int totalScoreCount = runSC + trashSC + enemySC + bonusSC;
        int level = (GameManager.gameManage.gameLevel * 3) + GameManager.gameManage.gameMode;
        if (totalScoreCount > GameManager.gameManage.newHighScore)
        {
            GameManager.gameManage.isNewHighScore = true;
            GameManager.gameManage.newHighScore = totalScoreCount;

            if (SaveDataController.instance != null)
            {
                SaveDataController.instance.saveDetail.scoreLevelVer1[level] = GameManager.gameManage.newHighScore;

                SaveDataController.instance.DataSave();
                LogHighScore();
            }

            GoogleService._this.ReportScore(GameManager.gameManage.newHighScore,
                 GameDesign.Instance._FileLeaderBoard._SheetiOS._propertyDetail[level].GG_Leaderboard_ID, (bool success) =>
            {
            });
        }

        GoogleService._this.GetUserLeaderBoardRank(GameDesign.Instance._FileLeaderBoard._SheetiOS._propertyDetail[level].GG_Leaderboard_ID, (bool success, int rank) =>
        {
            if (success)
            {
                _leader_board_rank = rank;
            }
            else
            {
                _leader_board_rank = 0;
            }
        });

        totalScoreBestDisplay.text = GameManager.gameManage.newHighScore.ToString();
    }

    /// <summary>
    /// Builds the event name from a prefix plus a map label for gameLevel 0 to 4. A second label
    /// comes from gameMode 0 to 2. Values outside those ranges leave the map off the name or the
    /// mode label empty.
    /// </summary>
    public void LogHighScore()
    {
        string lv = "High_score_map_";
        string lv1 = string.Empty;
        switch (GameManager.gameManage.gameLevel)
        {
            case 0:
                lv += "Sapa";
                break;
            case 1:
                lv += "Mekong";
                break;

            case 2:
                lv += "Halong";
                break;

            case 3:
                lv += "Hanoi";
                break;

            case 4:
                lv += "HCM";
                break;
        }

        switch (GameManager.gameManage.gameMode)
        {
            case 0:
                lv1 = "EASY";
                break;
            case 1:
                lv1 = "NORMAL";
                break;
            case 2:
                lv1 = "HARD";
                break;
        }

        FirebaseManager._this.LogEvent(lv, lv1, GameManager.gameManage.newHighScore.ToString());
    }
}

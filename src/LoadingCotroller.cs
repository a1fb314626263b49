/*
 * Shows a full-screen loading overlay with a random picture and slogan, either during first
 * startup or while a scene loads. Awake runs the startup path once, while EX_Function's
 * hasInitFirst flag is set, by passing the sentinel "NULL". Other callers pass a scene name to
 * LoadingStart. EffectLoading fades the overlay in, then either starts an async scene load or runs
 * the startup steps and fades out itself. For scene loads, Update allows activation and fades the
 * overlay out once the load is done and loading_min_time has passed. LoadingInit must run before
 * LoadingStart, because it caches the components used there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Spine.Unity;
using Pine.Unity;

public class LoadingCotroller : PineGameObject
{
    public static LoadingCotroller instance;
    public GameObject LoadingScence;
    public Image loading_image;
    public Text slogan_text;

    private Canvas canvascomponent;
    private SkeletonGraphic loadingAnim;
    private Image imgRay;
    private CanvasGroup cvGroup;

    private string current_scene_name;
    private float current_loading_time;
    public int loading_image_num = 20;
    public float loading_min_time = 3f;

    protected override void Awake()
    {
        this.CreateSingleton(ref instance, true, true);

        // Clearing the flag after the first run keeps later Awake calls from repeating the startup
        // load.
        if (EX_Function.instance.hasInitFirst)
        {
            LoadingInit();
            instance.LoadingStart("NULL");
            EX_Function.instance.hasInitFirst = false;
        }
    }

    public void LoadingInit()
    {
        canvascomponent = GetComponent<Canvas>();
        imgRay = LoadingScence.GetComponent<Image>();
        loadingAnim = LoadingScence.GetComponentInChildren<SkeletonGraphic>();
        cvGroup = LoadingScence.GetComponent<CanvasGroup>();
        imgRay.raycastTarget = false;
        cvGroup.alpha = 0;
        Color cl = loadingAnim.color;
        cl.a = 0;
        loadingAnim.color = cl;
        canvascomponent.sortingOrder = 0;
        current_scene_name = string.Empty;
    }

    /// <summary>
    /// For "NULL", everything starts fully visible, so the fade-in loop in EffectLoading ends at
    /// once. A scene name starts the overlay transparent and fades it in.
    /// </summary>
    public void LoadingStart(string scName)
    {
        current_scene_name = scName;
        canvascomponent.sortingOrder = 1;
        imgRay.raycastTarget = false;
        cvGroup.alpha = 0;
        current_loading_time = 0;
        Color cl = loadingAnim.color;
        if (!scName.Equals("NULL"))
        {
            cl.a = 0;
        }
        else
        {
            cl.a = 1;
            cvGroup.alpha = 1;
        }
        loadingAnim.color = cl;
        LoadImage();
        // Random.Range with ints excludes its upper bound, so every slogan index can be picked.
        // The array needs at least one entry.
        int slogan_ = UnityEngine.Random.Range(0, GameDefineConst.slowgans.Length);
        slogan_text.text = GameDefineConst.slowgans[slogan_];

        slogan_text.color = new Color(slogan_text.color.r, slogan_text.color.g, slogan_text.color.b, cl.a);
        loading_image.color = new Color(loading_image.color.r, loading_image.color.g, loading_image.color.b, cl.a);
        StartCoroutine(EffectLoading(cvGroup, scName));
    }

    /// <summary>
    /// Picks a picture from 1 to loading_image_num - 1, so 20 gives 1 to 19. If no sprite loads,
    /// the previous picture stays.
    /// </summary>
    public void LoadImage()
    {
        int curImg = UnityEngine.Random.Range(1, loading_image_num);
        Sprite spr = Resources.Load<Sprite>("LoadingImages/" + curImg.ToString());
        if (spr != null)
        {
            loading_image.sprite = spr;
        }
    }

    /// <summary>
    /// Fades in at 0.04 per frame, about 25 frames, keeping the spinner, picture and slogan alpha
    /// in step.
    /// </summary>
    IEnumerator EffectLoading(CanvasGroup cv, string scName)
    {
        while (cv.alpha < 1)
        {
            cv.alpha += 0.04f;
            if (cv.alpha >= 1)
            {
                cv.alpha = 1;
            }
            Color cl = loadingAnim.color;
            cl.a = cv.alpha;
            loadingAnim.color = cl;
            loading_image.color = new Color(loading_image.color.r, loading_image.color.g, loading_image.color.b, cl.a);
            slogan_text.color = new Color(slogan_text.color.r, slogan_text.color.g, slogan_text.color.b, cl.a);
            yield return null;
        }
        if (!scName.Equals("NULL"))
        {
          
            if (scName.Equals(GameDefineConst.GAME_SCENCE_MENU))
            {
                SoundManager.soundManager.MusicPlay(GameDefineConst.BGM_IN_MENU, 0.5f, true, 2.5f );
            }
            // Activation is held back here. The async load then stops at progress 0.9 until Update
            // sets allowSceneActivation to true.
            EX_Function.instance.loading_progress = SceneManager.LoadSceneAsync(scName);
            EX_Function.instance.loading_progress.allowSceneActivation = false;
            // Restarting the timer makes the minimum display time count from the end of the
            // fade-in.
            current_loading_time = 0;
        }
        else
        {
            int loadingStep = 0;
            // Runs one step per frame for 100 frames. Only steps 0 (load saved data) and 1 (start
            // the Google service, ignoring its result) do work, and the rest only add frames
            // before the hold.
            while (loadingStep < 100)
            {
                switch (loadingStep)
                {
                    case 0:
                        SaveDataController.instance.DataLoad();
                        loadingStep++;
                        break;
                    case 1:
                        GoogleService._this.Init(delegate (bool success) {
                            //success is boolean callback from login googleService as completed
                        }, true);
                        loadingStep++;
                        break;
                    case 2:
                        loadingStep++;
                        break;
                    case 3:
                        loadingStep++;
                        break;
                    case 4:
                        loadingStep++;
                        break;
                    case 5:
                        loadingStep++;
                        break;
                    default:
                        loadingStep++;
                        break;
                }
                yield return null;
                // Called again after every step, so the menu music request repeats on each of the
                // 100 frames.
                SoundManager.soundManager.MusicPlay(GameDefineConst.BGM_IN_MENU, 0.5f, true, 2.5f);
            }
            // Holds the fully visible overlay for loading_min_time seconds, measured with frame
            // delta time, before fading out at 0.06 per frame (about 17 frames).
            float timehold = loading_min_time;
            while (timehold > 0)
            {
                timehold -= Time.deltaTime;
                yield return null;
            }
            while (cv.alpha > 0)
            {
                cv.alpha += -0.06f;
                if (cv.alpha <= 0)
                {
                    cv.alpha = 0;
                }
                Color cl = loadingAnim.color;
                cl.a = cv.alpha;
                loadingAnim.color = cl;
                yield return null;
            }
            canvascomponent.sortingOrder = 0;
        }
        yield return null;
    }

    /// <summary>
    /// Does anything only while a scene load from LoadingStart is in progress. The timer runs every
    /// frame from the moment EffectLoading reset it.
    /// </summary>
    void Update()
    {
        current_loading_time += Time.deltaTime;
        if (EX_Function.instance.loading_progress != null)
        {
            if (EX_Function.instance.loading_progress.progress >= 0.9f)
            {
                if (EX_Function.instance.loading_progress.allowSceneActivation == false)
                {
                    EX_Function.instance.loading_progress.allowSceneActivation = true;
                }
                if (EX_Function.instance.loading_progress.isDone)
                {
                    // Change loading UI
                    if (current_loading_time >= loading_min_time && cvGroup.alpha > 0)
                    {
                        cvGroup.alpha += -0.06f;
                        if (cvGroup.alpha <= 0)
                        {
                            EX_Function.instance.loading_progress = null;
                            cvGroup.alpha = 0;
                            canvascomponent.sortingOrder = 0;
                            if (current_scene_name.Equals (GameDefineConst.GAME_SCENCE_GAMEPLAY))
                            {
                                GameManager.gameManage.GameStartUpdate();
                            }
                        }
                        Color cl = loadingAnim.color;
                        cl.a = cvGroup.alpha;
                        loadingAnim.color = cl;
                    }
                }
            }
        }
    }
}

/*
 * Handles scene UI actions. StartGame slides and fades the start button before calling
 * GameManagerInit. Loading sets the starting opacity of the loading overlay and makes it block
 * raycasts. LoadingToHome and LoadingToGame play a click and then pass a scene id to
 * LoadingCotroller. Awake publishes the instance and caches the overlay's child SkeletonGraphic.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;

public class UIManager : MonoBehaviour
{
    public static UIManager uiManager;

    public Button btStart;

    public GameObject LoadingScence;

    SkeletonGraphic loadingAnim;

    private void Awake()
    {
        uiManager = this;
        loadingAnim = LoadingScence.GetComponentInChildren<SkeletonGraphic>();
    }

    private void Update()
    {
        
    }

    public void StartGame()
    {
        StartCoroutine(ScrollingScence());
    }

    IEnumerator ScrollingScence()
    {
        float timehold = 0.75F;
        // The move lasts 1.125 seconds, but GameManagerInit runs after 0.75 seconds, when the fade
        // ends and while the button is still moving.
        LeanTween.moveLocalX(btStart.gameObject, -500F, timehold *1.5F).setEaseInOutBack();
        LeanTween.alphaCanvas(btStart.GetComponent<CanvasGroup>(), 0, timehold);
        yield return new WaitForSeconds(timehold);
        GameManager.gameManage.GameManagerInit();
    }

    public void Loading(bool fadein = true)
    {
        Image image = LoadingScence.GetComponent<Image>();
        // This is set in both branches, so the overlay catches input whether fading in or out.
        image.raycastTarget = true;
        CanvasGroup cvgroup = LoadingScence.GetComponent<CanvasGroup>();
        if (fadein)
        {
            SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 1F);
            // Only the starting alpha is set here; Loading itself runs no animation.
            cvgroup.alpha = 0;
        }
        else
        {
            cvgroup.alpha = 1;
            // Sets the loading animation fully opaque; Awake takes it from the loading overlay.
            Color loadcolor = loadingAnim.color;
            loadcolor.a = 1;
            loadingAnim.color = loadcolor;
        }
    }

    public void LoadingToHome()
    {
        SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7F);
        LoadingCotroller.instance.LoadingStart(GameDefineConst.GAME_SCENCE_MENU);
    }

    public void LoadingToGame()
    {
        SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7F);
        LoadingCotroller.instance.LoadingStart(GameDefineConst.GAME_SCENCE_GAMEPLAY);
    }

    public void ShareToScocial()
    {
    }
}

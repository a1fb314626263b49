/*
 * Shows and hides a credits panel by fading a CanvasGroup and tweening the panel's scale, and
 * scrolls the credit text on its own while the panel is open. Awake hides the canvas with zero
 * alpha, no raycasts and sorting order 1, and records the scrollbar's starting size. CreditInit
 * and CreditClose each start the fade coroutine and set the open flag that FixedUpdate reads every
 * physics step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CreditController : MonoBehaviour
{
    public static CreditController instance;

    public GameObject SettingScence;

    public RectTransform parentPanel;

    public Scrollbar contentScrollBar;
    public ScrollRect contentScrollRect;

    private Canvas canvascomponent;

    private CanvasGroup cvGroup;

    private CanvasScaler cvScale;

    private bool creditIsOpen;
    private bool creditFadeIn;

    /// <summary>
    /// Amount taken off the scrollbar value on each physics step while the credits are open.
    /// </summary>
    public float _moving_offset = 0.001f;
    private float begin_scroll_bar_size;

    private void Awake()
    {
        instance = this;
        creditIsOpen = false;
        canvascomponent = SettingScence.GetComponent<Canvas>();
        cvGroup = SettingScence.GetComponent<CanvasGroup>();
        cvScale = SettingScence.GetComponent<CanvasScaler>();

        cvScale.scaleFactor = 0;
        cvGroup.blocksRaycasts = false;
        cvGroup.alpha = 0;
        canvascomponent.sortingOrder = 1;

        // The scroll starts at 0.88, and FixedUpdate lowers it toward 0 from there.
        contentScrollBar.value = 0.88F;
        // Kept so FixedUpdate only wraps the scroll back to the start while the content's
        // scrollbar size still matches its size at load.
        begin_scroll_bar_size = contentScrollBar.size;
    }

    public void CreditInit()
    {
        SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7F);
        cvGroup.blocksRaycasts = true;
        // Sorting order goes to 0 while open and back to 1 only when a fade-out reaches zero
        // alpha.
        canvascomponent.sortingOrder = 0;
        cvGroup.alpha = 0;
        parentPanel.localScale = Vector3.zero;
        StartCoroutine(CreditEffectFadeInOut(true));
        creditIsOpen = true;
    }

    public void CreditClose()
    {
        SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7F);
        StartCoroutine(CreditEffectFadeInOut(false));
        creditIsOpen = false;
    }

    /// <summary>
    /// A newer fade stops an older one at its next step.
    /// </summary>
    IEnumerator CreditEffectFadeInOut(bool fadein)
    {
        creditFadeIn = fadein;
        if (fadein)
        {
            LeanTween.scale(parentPanel.gameObject, Vector3.one, 0.3F).setEaseInOutSine();
            // Alpha rises by 0.1 per frame, so a full fade-in from 0 takes about ten frames; the
            // loop ends early if creditFadeIn is switched off.
            while (cvGroup.alpha < 1 && creditFadeIn)
            {
                cvGroup.alpha += 0.1F;
                if (cvGroup.alpha >= 1)
                {
                    cvGroup.alpha = 1;
                    contentScrollBar.value = 0.88F;
                }
                yield return null;
            }
        }
        else
        {
            LeanTween.scale(parentPanel.gameObject, Vector3.zero, 0.3F).setEaseInOutSine();
            while (cvGroup.alpha > 0 && !creditFadeIn)
            {
                cvGroup.alpha += -0.1F;
                if (cvGroup.alpha <= 0)
                {
                    cvGroup.alpha = 0;
                    // Raycast blocking is released only at zero alpha, so a fade-out that is cut
                    // short leaves the canvas catching input.
                    canvascomponent.sortingOrder = 1;
                    cvGroup.blocksRaycasts = false;
                }
                yield return null;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Each step subtracts _moving_offset from the value. At the default 0.001 and 50 steps per
    /// second, the value falls about 0.05 per second, so going from 0.88 to 0 takes about 17.6
    /// seconds.
    /// </summary>
    private void FixedUpdate()
    {
        if (!creditIsOpen)
            return;

        if (contentScrollBar != null
            && contentScrollBar.value > 0f)
        {
            if (Mathf.Abs(contentScrollRect.velocity.y) < 100f)// when user slide the scroll bar manually -> stop auto moving!
                contentScrollBar.value -= _moving_offset;
        }
        else if (Mathf.Abs(contentScrollBar.size - begin_scroll_bar_size) < 0.1f)
        {
            // At the end, the scroll jumps back to 1, but only if the content size is within 0.1
            // of its starting size.
            contentScrollBar.value = 1f;
        }
    }
}

/*
 * Shows and hides the settings canvas and toggles the sound, music and notification flags kept on
 * EX_Function.instance. Awake hides the canvas. SettingInit and SettingClose each start a
 * coroutine that tweens the panel scale and steps the group alpha; the fade-out turns raycast
 * blocking off and restores the sorting order only once alpha reaches zero. Each toggle flips its
 * flag and shows or hides its check image to match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingController : MonoBehaviour
{
	
	public static SettingController instance;
	
	public GameObject SettingScence;
	
	public RectTransform parentPanel;

	public Image CheckSound, CheckMusic, CheckNotify;
	
	Canvas canvascomponent;
	CanvasGroup cvGroup;
	CanvasScaler cvScale;
	bool settingIsOpen;
	
	void Awake()
	{
		instance = this;
		settingIsOpen = false;
		
		canvascomponent = SettingScence.GetComponent<Canvas>();
		cvGroup = SettingScence.GetComponent<CanvasGroup>();
		cvScale = SettingScence.GetComponent<CanvasScaler>();
		
		// Hidden three ways: zero scale factor, no raycast blocking and zero alpha; sorting order
		// 1 is the closed value, which SettingInit changes to 0.
		cvScale.scaleFactor = 0;
		cvGroup.blocksRaycasts = false;
		cvGroup.alpha = 0f;
		canvascomponent.sortingOrder = 1;
	}
	
	public void SettingInit()
	{
        SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7f);

        // The canvas catches touches from the first frame of the fade, before it is visible.
        cvGroup.blocksRaycasts = true;
		canvascomponent.sortingOrder = 0;
		cvGroup.alpha = 0;
		parentPanel.localScale = Vector3.zero;
		StartCoroutine(SettingEffectFadeInOut(true));
	}
	
	public void SettingClose()
	{
        SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7f);

        StartCoroutine(SettingEffectFadeInOut(false));
	}
	
	IEnumerator SettingEffectFadeInOut(bool fadein)
	{
		if (fadein)
		{
			// The scale tween runs 0.3 seconds while alpha climbs 0.05 per frame, about 20 frames,
			// so which one finishes first depends on the frame rate.
			LeanTween.scale(parentPanel.gameObject, Vector3.one, 0.3f).setEaseInOutSine();
			while (cvGroup.alpha < 1f)
			{
				cvGroup.alpha += 0.05f;
				if (cvGroup.alpha >= 1f)
				{
					cvGroup.alpha = 1f;
				}
				yield return null;
			}
		}
		else
		{
			LeanTween.scale(parentPanel.gameObject, Vector3.zero, 0.3f).setEaseInOutSine();
			while (cvGroup.alpha > 0f)
			{
				cvGroup.alpha += -0.05f;
				if (cvGroup.alpha <= 0f)
				{
					cvGroup.alpha = 0f;
					canvascomponent.sortingOrder = 1;
					cvGroup.blocksRaycasts = false;
				}
				yield return null;
			}
		}
		yield return null;
	}

	public void SoundUpdateTouch () {
		// The click plays after the flip because PlaySound returns early while sound is off, so
		// only switching sound on makes a click.
		EX_Function.instance.soundEnable = !EX_Function.instance.soundEnable;
		if (EX_Function.instance.soundEnable == true) {
			CheckSound.color = new Color(CheckSound.color.r, CheckSound.color.g, CheckSound.color.b, 1f);
            SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7f);
        } else {
            CheckSound.color = new Color (CheckSound.color.r, CheckSound.color.g, CheckSound.color.b, 0f);

		}
	}

	public void MusicUpdateTouch () {
        SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7f);

        EX_Function.instance.musicEnable = !EX_Function.instance.musicEnable;
		if (EX_Function.instance.musicEnable == true) {
			CheckMusic.color = new Color(CheckMusic.color.r, CheckMusic.color.g, CheckMusic.color.b, 1f);
            // Ramps to 0.5 at 0.1 per frame, which takes five frames; turning music off ramps to
            // 0.
            SoundManager.soundManager.SetMusicVolumeUp(0.5f, 0.1f);
        } else {
			CheckMusic.color = new Color (CheckMusic.color.r, CheckMusic.color.g, CheckMusic.color.b, 0f);
            SoundManager.soundManager.SetMusicVolumeDown(0f, 0.1f);
        }
	}

	public void NotifyUpdateTouch () {
        SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7f);

        EX_Function.instance.notifyEnable = !EX_Function.instance.notifyEnable;
		if (EX_Function.instance.notifyEnable == true) {
			CheckNotify.color = new Color(CheckNotify.color.r, CheckNotify.color.g, CheckNotify.color.b, 1f);
        } else {
            CheckNotify.color = new Color (CheckNotify.color.r, CheckNotify.color.g, CheckNotify.color.b, 0f);
        }
	}

	public void FBUpdateTouch () {
        SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7f);
		// Opens a link held in GameDefineConst and logs a link event with a fixed label.
		Application.OpenURL (GameDefineConst.FACEBOOK_URL);
		Pine.Unity.FirebaseManager._this.LogEvent ("Link_clicked", "CALVIRIO_FB_URL", string.Empty);
	}

	public void TWUpdateTouch () {
        SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7f);
		Application.OpenURL (GameDefineConst.FACEBOOK_ZENSAFEN_URL);
		Pine.Unity.FirebaseManager._this.LogEvent ("Link_clicked", "CALVIRIO_FBVNSVX_URL", string.Empty);
	}

	public void ContactUpdateTouch () {
        SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7f);

        // EscapeURL writes spaces as +, which mail clients read literally in a mailto link, so
        // each + is swapped for %20.
        string email = WWW.EscapeURL("enquiries@campus.example").Replace("+", "%20");
		string subject = WWW.EscapeURL("Anh hùng rùa xanh").Replace("+", "%20");

		Application.OpenURL("mailto:" + email + "?subject=" + subject);
	}
}

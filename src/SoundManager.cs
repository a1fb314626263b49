/*
 * Keeps one music source and a pool of effect sources for the whole game; the first instance
 * persists across scenes and later copies destroy themselves. MusicPlay crossfades to a clip by
 * index with LeanTween, the volume helpers ramp music through coroutines, and PlaySound uses the
 * first idle pool source. MusicPlay and PlaySound do nothing while their flag on
 * EX_Function.instance is off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : PineGameObject
{
    public static SoundManager soundManager;

    public AudioClip[] MusicBackgroudArray;
    public AudioSource MusicChanel;

    public AudioClip[] SoundArray;
    public AudioSource[] SoundsChanel;

    protected override void Awake()
    {
        this.CreateSingleton(ref soundManager, true, true);
    }

    public void MusicPlay(int musicID, float vol, bool isloop, float volTimeEff = 2.5f)
	{

		if (!EX_Function.instance.musicEnable)
		{
			return;
		}
		// A playing track fades to silence over volTimeEff seconds before the swap; the new clip
		// then rises from 0 to vol over the same time.
		if (MusicChanel.isPlaying)
		{
			LeanTween.value(MusicChanel.volume, 0f, volTimeEff)
				.setOnUpdate((float value) => {
					MusicChanel.volume = value;
				})
				.setOnComplete((object complete) => {
					MusicChanel.clip = MusicBackgroudArray[musicID];
					MusicChanel.loop = isloop;
					MusicChanel.Play ();
					MusicChanel.volume = 0;
					LeanTween.value(0, vol, volTimeEff)
						.setOnUpdate((float value) => {
							MusicChanel.volume = value;
						});
				});
		}
		else
		{
			MusicChanel.clip = MusicBackgroudArray[musicID];
			MusicChanel.loop = isloop;
			MusicChanel.Play ();
			MusicChanel.volume = 0;
			LeanTween.value(0, vol, volTimeEff)
				.setOnUpdate((float value) => {
					MusicChanel.volume = value;
				});
		}
	}

	public void SetMusicVolumeUp(float vol, float speed)
	{
		// Stops every coroutine on this component, so a pending ramp in either direction ends
		// before the new one starts.
		StopAllCoroutines();
		StartCoroutine(MusicSetVolumeUp(vol, speed));
	}

	public void SetMusicVolumeDown(float vol, float speed)
	{
		StopAllCoroutines();
		StartCoroutine(MusicSetVolumeDown(vol, speed));
	}

	public void MusicStop()
	{
		MusicChanel.Stop();
	}

	public void MusicPause()
	{
		MusicChanel.Pause();
	}

	/// <summary>
	/// Steps by speed per frame with no deltaTime; a new fade stops the one before, so up and down
	/// never run together.
	/// </summary>
	IEnumerator MusicSetVolumeUp(float vol, float speed)
	{
		// From 0 to 0.5 at speed 0.1 this ends after five frames.
		while(MusicChanel.volume < vol)
		{
			MusicChanel.volume += speed;
			if (MusicChanel.volume >= vol) {
				MusicChanel.volume = vol;
			}
			yield return null;
		}
		yield return null;
	}

	IEnumerator MusicSetVolumeDown(float vol, float speed)
	{
		while(MusicChanel.volume > vol)
		{
			MusicChanel.volume += -speed;
			if (MusicChanel.volume <= vol) {
				MusicChanel.volume = vol;
			}
			yield return null;
		}
		yield return null;
	}

	void SetVolume(AudioSource ads, float vol)
	{
		ads.volume = vol;
	}

	public void PlaySound(int soundid, float vol=1f)
	{
        if (!(EX_Function.instance.soundEnable))
        {
            return;
        }

        for (int i = 0; i < SoundsChanel.Length; i++)
        {
            // If every source is busy the sound is dropped, neither queued nor cutting another
            // off.
            if (!SoundsChanel[i].isPlaying)
            {
                SoundsChanel[i].clip = SoundArray[soundid];
                SoundsChanel[i].Play ();
                SoundsChanel[i].loop = false;
                SoundsChanel[i].volume = vol;
                break;
            }
        }
	}
	
}

/*
 * Drives the main menu scene through the Play helpers, checking state through CanvasGroup alpha,
 * Image colour alpha, object scale and log lines read back with Play.Printed and Play.Count. It
 * covers the first-launch overlay, which creates the save, signs in and starts music before
 * fading. It also covers the map carousel's drag, snap and scaling, the per-map mode buttons, and
 * the Play button's intro story and scene load. The settings, credits and cheat panels are
 * exercised too, along with settings surviving a reload of the Menu scene.
 */
using System;
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Image colour alpha, as opposed to Play.Alpha, which reads a CanvasGroup.
    /// </summary>
    static float ImageAlpha(string path) => Play.Get<Image>(path).color.a;

    [Fact]
    public void FirstLaunchShowsSloganOverlayCreatesSaveSignsInPlaysMusicThenFades()
    {
        // Zero frames, so the overlay is checked before it starts fading.
        Play.Start(frames: 0);
        Assert.Equal(1f, Play.Alpha("LoadingScence"));
        Assert.Contains(Play.Get<Text>("LoadingScence/Slogan").text, GameDefineConst.slowgans);

        // 320 frames, the same as Play.Start's default, is long enough for saving, sign-in, music
        // and the overlay fade.
        Host.Frames(320);
        Assert.True(File.Exists(Play.SavePath));
        Assert.True(Play.Printed("Play Games: signed in"));
        Assert.True(Play.Printed("plays bgm_menu"));
        Assert.Equal(0f, Play.Alpha("LoadingScence"));

        // A singleton whose object is gone gives way to the next one.
        UnityEngine.Object.Destroy(SoundManager.soundManager.gameObject);
        // Destroy completes at frame end, so one frame must pass before a new SoundManager can
        // take the static slot.
        Host.Frames(1);
        SoundManager next = new GameObject("SoundManager").AddComponent<SoundManager>();
        Assert.Same(next, SoundManager.soundManager);
    }

    [Fact]
    public void DragCentresTheNearestMapLargestAndBrightest()
    {
        Play.Start();
        // Dragging 600 left and waiting 180 frames lets the carousel snap to the nearest map, here
        // Map1.
        Play.Do("drag -600", "wait 180");
        Assert.Equal(0f, Play.Find("Map1").transform.position.x, 0);
        Assert.Equal(1f, Play.Find("Map1").transform.localScale.x, 2);
        Assert.Equal(1f, Play.Alpha("Map1/Play"), 2);
        Assert.Equal(0f, ImageAlpha("Map1/ImageMask"), 2);
        foreach (string other in new[] { "Map0", "Map2", "Map3" })
        {
            // Maps off centre sit at 0.8 scale with their Play button hidden and their mask nearly
            // opaque.
            Assert.Equal(0.8f, Play.Find(other).transform.localScale.x, 2);
            Assert.Equal(0f, Play.Alpha(other + "/Play"));
            Assert.True(ImageAlpha(other + "/ImageMask") > 0.99f);
        }
    }

    [Fact]
    public void ChoosingHardSwapsModeButtonsFadesItsBackgroundAndClicks()
    {
        Play.Start();
        // Clicking the inactive Hard button makes Hard the shown one and plays a single button
        // sound.
        Play.Do("click Map0/HardNoneActive");
        Assert.Equal(1f, Play.Alpha("Map0/Hard"));
        Assert.Equal(0f, Play.Alpha("Map0/Normal"));
        Assert.False(Play.Get<Button>("Map0/HardNoneActive").interactable);
        Assert.True(Play.Get<Button>("Map0/NormalNoneActive").interactable);
        Assert.Equal(1, Play.Count("plays sfx_button"));
        // The backgrounds cross-fade over frames; by 20 frames the Hard background is fully shown.
        Play.Do("wait 20");
        Assert.Equal(1f, ImageAlpha("Map0/ImageBGMed"));
        Assert.Equal(0f, ImageAlpha("Map0/ImageBGEasy"));

        // Back to Hard while its fade-out still runs: it ends shown, Normal's hidden.
        Play.Do("click Map0/NormalNoneActive", "wait 5", "click Map0/HardNoneActive", "wait 40");
        Assert.Equal(1f, ImageAlpha("Map0/ImageBGMed"));
        Assert.Equal(0f, ImageAlpha("Map0/ImageBGEasy"));
    }

    [Fact]
    public void PlayShowsTheIntroOnceThenLoadsGamePlayWithThePlayEvent()
    {
        Play.Start();
        // The first Play shows the intro and saves its shown flag at once.
        Play.Do("click Map0/Play");
        Assert.True(Play.Find("IntroStory/Page0").activeSelf);
        Assert.Contains("\"_has_show_intro_story\":true", File.ReadAllText(Play.SavePath));
        Assert.True(Play.Printed("[analytics] PLAY EASY=SAPA"));

        // keepSave reuses the folder, so the saved flag skips the intro on the next run.
        Play.Start(keepSave: true);
        // Choosing the Superb button on Map1 is reported as HARD=MEKONG.
        Play.Do("drag -600", "wait 120", "click Map1/SuperbNoneActive", "click Map1/Play", "wait 5");
        Assert.Null(Host.Find("IntroStory/Page0"));
        Assert.True(Play.Alpha("LoadingScence") > 0);
        Assert.True(Play.Printed("[analytics] PLAY HARD=MEKONG"));
        // The scene loads behind the overlay and has not loaded 5 frames after the click.
        Assert.False(Play.Printed("[scene] GamePlay loaded"));
        Play.Do("wait 60");
        Assert.True(Play.Printed("[scene] GamePlay loaded"));
    }

    [Fact]
    public void IntroTapsRevealBlocksTurnPagesAndEndInGamePlay()
    {
        Play.Start();
        // After 100 frames only the first block of page 0 is shown.
        Play.Do("click Map0/Play", "wait 100");
        Assert.Equal(1f, ImageAlpha("Page0/Block0"));
        Assert.Equal(0f, ImageAlpha("Page0/Block1"));
        // Each tap reveals the next block. Page 1 appears only once page 0's last block is shown.
        Play.Do("tap", "wait 60");
        Assert.Equal(1f, ImageAlpha("Page0/Block1"));
        Assert.Null(Host.Find("Page1"));
        Play.Do("tap", "wait 60");
        Assert.Equal(1f, ImageAlpha("Page0/Block2"));
        Assert.True(Play.Find("Page1").activeSelf);
        Assert.Equal(0f, ImageAlpha("Page1/Block0"));
        Play.Do("tap", "wait 100");
        Assert.Equal(1f, ImageAlpha("Page1/Block0"));
        // Page 1's blocks are revealed in turn; only the tap after its last block loads GamePlay.
        Play.Do("tap", "wait 60", "tap", "wait 60");
        Assert.Equal(1f, ImageAlpha("Page1/Block2"));
        Assert.False(Play.Printed("[scene] GamePlay loaded"));
        Play.Do("tap", "wait 60");
        Assert.True(Play.Printed("[scene] GamePlay loaded"));
    }

    [Fact]
    public void SettingsOpenToggleLinkAndClose()
    {
        Play.Start();
        Play.Do("wait 120"); // the start's music fades end
        // Opening settings fades the panel in and scales it up to 1 within 25 frames.
        Play.Do("click SettingButton", "wait 25");
        Assert.Equal(1f, Play.Alpha("Setting"));
        Assert.Equal(1f, Play.Find("SettingPanel").transform.localScale.x, 3);

        // Each toggle turns its setting off, hides its check image and mutes the music channel.
        Play.Do("click Sound", "click Notify", "click Music", "wait 10");
        Assert.False(EX_Function.instance.soundEnable);
        Assert.False(EX_Function.instance.notifyEnable);
        Assert.False(EX_Function.instance.musicEnable);
        foreach (string check in new[] { "CheckSound", "CheckNotify", "CheckMusic" }) Assert.Equal(0f, ImageAlpha(check));
        Assert.Equal(0f, SoundManager.soundManager.MusicChanel.volume);

        Play.Do("click Sound", "click Notify", "click Music", "wait 10");
        Assert.True(EX_Function.instance.soundEnable && EX_Function.instance.notifyEnable && EX_Function.instance.musicEnable);
        foreach (string check in new[] { "CheckSound", "CheckNotify", "CheckMusic" }) Assert.Equal(1f, ImageAlpha(check));
        // Turning the toggles back on restores the music volume to 0.5.
        Assert.Equal(0.5f, SoundManager.soundManager.MusicChanel.volume, 3);

        // Each link is opened as a URL; Contact opens a mailto address.
        Play.Do("click Facebook", "click Club", "click Contact");
        Assert.True(Play.Printed("[open url] " + GameDefineConst.FACEBOOK_URL));
        Assert.True(Play.Printed("[open url] " + GameDefineConst.FACEBOOK_ZENSAFEN_URL));
        Assert.True(Play.Printed("[open url] mailto:"));

        Play.Do("click Close", "wait 25");
        Assert.Equal(0f, Play.Alpha("Setting"));
        Assert.False(Play.Get<CanvasGroup>("Setting").blocksRaycasts);
    }

    [Fact]
    public void CreditsOpenScrollByThemselvesAndClose()
    {
        Play.Start();
        Play.Do("click CreditButton", "wait 15");
        Assert.Equal(1f, Play.Alpha("Credit"));
        Scrollbar bar = Play.Get<Scrollbar>("CreditScrollbar");
        float opened = bar.value;
        Play.Do("wait 60");
        // The credits scroll down on their own, lowering the bar value by more than 0.03 in 60
        // frames.
        Assert.True(bar.value < opened - 0.03f, $"scrollbar {opened} -> {bar.value}");

        Play.Do("click CreditClose", "wait 15");
        Assert.Equal(0f, Play.Alpha("Credit"));
        float closed = bar.value;
        Play.Do("wait 30");
        // After closing, the scroll stops and the bar value stays put.
        Assert.Equal(closed, bar.value);
    }

    [Fact]
    public void CheatPanelTogglesAndStepsTheLevel()
    {
        Play.Start();
        Assert.Null(Host.Find("CheatPanel"));
        // Two steps right and one left leave the level label at 2. Clicking CheatButton again
        // removes the panel.
        Play.Do("click CheatButton", "click CheatPanel/Right", "click CheatPanel/Right", "click CheatPanel/Left");
        Assert.Equal("2", Play.Get<Text>("CheatPanel/LevelText").text);
        Play.Do("click CheatButton");
        Assert.Null(Host.Find("CheatPanel"));
    }

    [Fact]
    public void CarouselSnapsToTheNearestMapAndScalesWithDistance()
    {
        Play.Start();
        MenuScrollController menu = MenuScrollController.instance;
        float spacing = MenuScene.MapSpacing;

        menu.StartDrag();
        // Midway between Map0 and Map1, both maps scale to 0.9, halfway between a centred map's 1
        // and a neighbour's 0.8.
        menu.panel.anchoredPosition = new Vector2(-spacing / 2, 0);
        Host.Frames(1);
        Assert.Equal(0.9f, Play.Find("Map0").transform.localScale.x, 3);
        Assert.Equal(0.9f, Play.Find("Map1").transform.localScale.x, 3);

        // At -1.6 spacings, Map2 (0.4 away) is nearer than Map1 (0.6 away), so releasing snaps
        // Map2 to the centre.
        menu.panel.anchoredPosition = new Vector2(-1.6f * spacing, 0);
        menu.EndDrag();
        Host.Frames(120);
        Assert.Equal(0f, Play.Find("Map2").transform.position.x, 0);
    }

    [Fact]
    public void RetappingTheCurrentModeIsSilentAndChangesNothing()
    {
        Play.Start();
        // Tapping the mode already shown plays no sound and keeps mode 0.
        Play.Do("click Map0/Normal", "wait 20");
        Assert.Equal(0, Play.Count("plays sfx_button"));
        Assert.Equal(1f, Play.Alpha("Map0/Normal"));
        Assert.Equal(0f, Play.Alpha("Map0/NormalNoneActive"));
        Assert.Equal(0, MenuScrollController.instance.GetModeCurrent(0));
    }

    [Fact]
    public void SettingsSurviveGoingBackToTheMenu()
    {
        Play.Start();
        Play.Do("click SettingButton", "click Sound");
        // Reloading the Menu counts as its second load. The sound setting set before the reload is
        // still off afterwards, so the click makes no button sound.
        UnityEngine.SceneManagement.SceneManager.LoadScene(GameDefineConst.GAME_SCENCE_MENU);
        Host.Frames(30);
        Assert.Equal(2, Play.Count("[scene] Menu loaded"));
        Assert.False(EX_Function.instance.soundEnable);
        int clicks = Play.Count("plays sfx_button");
        Play.Do("click Map0/HardNoneActive");
        Assert.Equal(clicks, Play.Count("plays sfx_button"));
    }
}

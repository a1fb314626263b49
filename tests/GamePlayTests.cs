/*
 * Plays the game through the host's command strings and checks the outcome against the design
 * sheets and the game's static instances. The commands click named objects, tap, press keys, drag
 * and wait a number of frames. Checks cover: the level laid out from its region sheet, the
 * tutorial and start banner, and the run with camera, background and score following. They also
 * cover single and double jumps, pause and resume, and the F5/F6 time scale. ToGame and ToRun
 * bring a fresh launch to a chosen level or to a running hero, and Segments, Markers and Width
 * rebuild the expected layout from the scene's objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Spine.Unity;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GamePlayTests
{
    static float X(string path) => Play.Find(path).transform.position.x;

    static float Y(string path) => Play.Find(path).transform.position.y;

    static Rigidbody2D Body => Play.Get<Rigidbody2D>("Hero");

    /// <summary>
    /// The hero's animation is read from track 0 of the HeroSkeleton's state.
    /// </summary>
    static string HeroAnim => Play.Get<SkeletonAnimation>("HeroSkeleton").state.GetCurrent(0).Animation.Name;

    static int Score => int.Parse(Play.Get<Text>("Score").text);

    static GameDesign.FileLevelDesign Design => GameDesign.Instance._FileLevelDesign;

    /// <summary>
    /// A new launch with the intro comic already seen: the menu commands pick the map and mode,
    /// then Play, and the frames until the loading overlay has gone (the tutorial is in by then).
    /// </summary>
    static void ToGame(int map = 0, params string[] menu)
    {
        Play.Start();
        SaveDataController.instance.saveDetail._has_show_intro_story = true;
        Play.Do(menu);
        // The Play button is looked up under the chosen map's object, e.g. Map1/Play. Waiting 240
        // frames is 4 s of game time at 60 frames a second.
        Play.Do($"click Map{map}/Play", "wait 240");
    }

    /// <summary>
    /// Through the tutorial's Exit and the start banner to the hero running.
    /// </summary>
    static void ToRun()
    {
        ToGame();
        Play.Do("click Exit", "wait 160");
        // The status must already be NORMAL after the 160-frame wait, so later taps and waits act
        // on a running hero.
        Assert.Equal((int)PlayerController.enumgameState.GAME_STATE_NORMAL, PlayerController.player.GetGameStatus());
    }

    /// <summary>
    /// The level's segments from left to right.
    /// </summary>
    static List<GameObject> Segments() =>
        Host.Objects().Where(g => g.activeInHierarchy && g.GetComponent<SegmentController>() != null).OrderBy(g => g.transform.position.x).ToList();

    /// <summary>
    /// A segment's markers: the Start one and the End one.
    /// </summary>
    static (ObjectController start, ObjectController end) Markers(GameObject seg)
    {
        ObjectController[] m = seg.GetComponentsInChildren<ObjectController>();
        // Single throws when a segment has no Start or End marker, or more than one.
        return (m.Single(c => c.isStart), m.Single(c => c.isEnd));
    }

    /// <summary>
    /// From the outer edges of the 1-unit markers, 0.1 padding each side, plus the end marker's gap.
    /// </summary>
    static float Width(GameObject seg)
    {
        var (start, end) = Markers(seg);
        // For a start marker at -2, an end marker at 3 and numTypeExp 2, this gives (3 + 0.6) -
        // (-2 - 0.6) + 2 * 1.2 = 8.6.
        return (end.transform.localPosition.x + 0.5f + 0.1f) - (start.transform.localPosition.x - 0.5f - 0.1f) + end.numTypeExp * 1.2f;
    }

    /// <summary>
    /// Start, then each gameplay segment (easy, normal, hard) followed by a Start filler, the last
    /// one by End; each at the previous x plus its width; home 5 past the last one's middle.
    /// </summary>
    static void AssertLevel(string level, int easy, int normal, int hard)
    {
        List<GameObject> segs = Segments();
        List<string> play = Enumerable.Repeat("Easy", easy).Concat(Enumerable.Repeat("Normal", normal)).Concat(Enumerable.Repeat("Hard", hard)).ToList();
        List<string> kinds = new List<string> { "Start" };
        // For easy 1, normal 1 and hard 0 the expected kinds are Start, Easy, Start, Normal, End.
        for (int i = 0; i < play.Count; i++) kinds.AddRange(new[] { play[i], i == play.Count - 1 ? "End" : "Start" });
        // The pattern strips an optional _<digits> variant suffix and the (Clone) ending, so
        // "Sapa_Easy_3(Clone)" compares as "Sapa_Easy".
        Assert.Equal(kinds.Select(k => level + "_" + k), segs.Select(s => Regex.Replace(s.name, @"(_\d+)?\(Clone\)$", "")));

        // The first segment sits at x 0 and each next one at the previous x plus the previous
        // width, compared to 3 decimals.
        float x = 0;
        foreach (GameObject seg in segs)
        {
            Assert.Equal(x, seg.transform.position.x, 3);
            x += Width(seg);
        }
        GameObject last = segs[segs.Count - 1];
        // For a last segment at x 40 with width 8, home is expected at 40 + 4 + 5 = 49.
        Assert.Equal(last.transform.position.x + Width(last) / 2 + 5, PlayerController.player.GetHomePosX(), 3);
    }

    static void AssertPauseRefused()
    {
        // The 70-frame wait is as long as the pause panel needs to slide in when pause is
        // accepted, so a refusal is not mistaken for a panel still arriving.
        Play.Do("click PauseButton", "wait 70");
        Assert.False(GameManager.gameManage._is_pause_game);
        Assert.Null(Host.Find("PauseButtons"));
        Assert.Null(Host.Find("PauseDark"));
        // SetPauseGame reports false when the game refuses to pause.
        Assert.False(PlayerController.player.SetPauseGame(true));
    }

    [Fact]
    public void CheatLevelFillsEveryGameplaySlotClampedToTheLastSegment()
    {
        var row = Design._SheetSapa._propertyDetail[0];
        // Every gameplay segment is followed by a filler, plus the leading Start. With 2 easy, 1
        // normal and 1 hard segments that makes 4 * 2 + 1 = 9 slots.
        int slots = (row.SegEasy + row.SegMedium + row.SegHard) * 2 + 1;
        // One Right click selects variant 1. Five clicks go past the last variant, so the choice
        // stays at SegmentsPerMode - 1.
        foreach ((int rights, int used) in new[] { (1, 1), (5, GamePlayScene.SegmentsPerMode - 1) })
        {
            ToGame(0, new[] { "click CheatButton" }.Concat(Enumerable.Repeat("click CheatPanel/Right", rights)).ToArray());
            IEnumerable<string> expected = Enumerable.Range(0, slots).Select(i =>
                i == 0 ? "Sapa_Start(Clone)" : i == slots - 1 ? "Sapa_End(Clone)" : i % 2 == 1 ? $"Sapa_Easy_{used}(Clone)" : "Sapa_Start(Clone)");
            Assert.Equal(expected, Segments().Select(s => s.name));
            Assert.Equal(used, EX_Function.instance._cheat_level);
        }
    }

    [Fact]
    public void LevelIsBuiltSideBySideFromTheRegionSheetWithItsMusicAndHome()
    {
        ToGame();
        var row = Design._SheetSapa._propertyDetail[0];
        AssertLevel("Sapa", row.SegEasy, row.SegMedium, row.SegHard);
        Assert.True(Play.Printed("MusicChanel plays bgm_sapa"));
    }

    [Fact]
    public void FirstGameShowsTheTutorialWhoseExitStartsTheRunAndALaterGameSkipsIt()
    {
        ToGame();
        // The panel's x is checked in screen units: one Right arrow moves it by a full screen
        // width of 1334.
        float PanelX() => ((RectTransform)Play.Find("TutorialPanel").transform).anchoredPosition.x;
        Assert.True(Play.Find("Slide1").activeSelf && Play.Find("Slide2").activeSelf);
        Assert.Equal(0f, PanelX(), 0);
        Play.Do("click RightArrow", "wait 60");
        Assert.Equal(-1334f, PanelX(), 0);
        Play.Do("click LeftArrow", "wait 60");
        Assert.Equal(0f, PanelX(), 0);
        Assert.Equal(0f, X("Hero"), 2);

        Play.Do("click Exit", "wait 160");
        Assert.Null(Host.Find("Tutorial"));
        Assert.True(X("Hero") > 0.3f, "hero at " + X("Hero"));
        Assert.Equal(0f, Play.Alpha("GameLoading")); // the scene's own overlay leaves the run visible

        // Replay reloads GamePlay, so the scene-loaded line is printed a second time. The later
        // game then skips the tutorial, and its objects are gone.
        Play.Do("click PauseButton", "wait 70", "click PauseButtons/Replay", "wait 400");
        Assert.Equal(2, Play.Count("[scene] GamePlay loaded"));
        Assert.Null(Host.Find("Slide1"));
        Assert.Null(Host.Find("TutorialDark"));
        Assert.True(X("Hero") > 0.3f, "hero at " + X("Hero")); // running with no Exit clicked
    }

    [Fact]
    public void RunStartsAfterTheBannerWithCameraBackgroundSunCloudsAndScoreFollowing()
    {
        ToGame();
        Play.Do("click Exit", "wait 60");
        // Sixty frames after Exit, the start banner is still showing and the hero has not moved.
        SkeletonGraphic banner = Play.Get<SkeletonGraphic>("EffectUI/animStart");
        Assert.True(banner.enabled);
        Assert.Equal("animation", banner.AnimationState.GetCurrent(0).Animation.Name);
        Assert.Equal(0f, X("Hero"), 2);
        ParticleSystem sun = Play.Get<ParticleSystem>("TheSun(Clone)");
        Assert.False(sun.isPlaying);
        Assert.NotNull(Host.Find("cloudEff0"));
        // Boats only appear on maps 1 and 2, as the loop below checks, while Sapa shows clouds.
        Assert.Null(Host.Find("boat1(Clone)"));
        Assert.Null(Host.Find("boat2(Clone)"));

        Play.Do("wait 100");
        Assert.Equal(0f, Play.Alpha("EffectUI"));
        Assert.True(sun.isPlaying);
        float hero = X("Hero"), cam = X("Main Camera"), speed = PlayerController.player.GetSpeed();
        int score = Score;
        // This is the rightmost active SapaNear copy; it must keep moving ahead of the hero as the
        // run goes on.
        float Layers() => Host.Objects().Where(g => g.activeInHierarchy && g.name == "SapaNear(Clone)").Max(g => g.transform.position.x);
        float layers = Layers();
        Play.Do("wait 60");
        float scale = PlayerController.player.RunSpeedScale;
        Assert.InRange(scale, 0.9f, 1.8f);
        Assert.True(speed > Design._SheetLevel_Speed._propertyDetail[GameDefineConst.GAME_LEVEL_SAPA].Speed, "speed " + speed);
        Assert.True(PlayerController.player.GetSpeed() > speed + 0.3f, $"speed {speed} -> {PlayerController.player.GetSpeed()}"); // 0.01 a score tick
        // The body's horizontal velocity is the current speed times RunSpeedScale.
        Assert.Equal(PlayerController.player.GetSpeed() * scale, Body.velocity.x, 2);
        Assert.True(X("Hero") > hero + 3, $"hero {hero} -> {X("Hero")}");
        Assert.True(X("Main Camera") > cam + 3, $"camera {cam} -> {X("Main Camera")}");
        Assert.True(Score > score, $"score {score} -> {Score}");
        Play.Do("wait 200");
        Assert.True(Layers() > layers + 5 && Layers() > X("Hero"), $"near layers to {layers} -> {Layers()}, hero at {X("Hero")}");

        foreach ((int map, string boat) in new[] { (1, "boat1(Clone)"), (2, "boat2(Clone)") })
        {
            // A drag of -600 for each map index moves the menu's scroll content before that map's
            // Play button is clicked.
            ToGame(map, "drag " + (-600 * map), "wait 120");
            Assert.NotNull(Host.Find(boat));
            Assert.Null(Host.Find("cloudEff0"));
        }
    }

    [Fact]
    public void TapJumpsAndASecondTapInTheAirJumpsAgain()
    {
        ToRun();
        Play.Do("tap", "wait 10");
        // After a tap and 10 frames, the hero is above 0.5, playing "jump", with one jump sound
        // printed.
        Assert.True(Y("Hero") > 0.5f, "hero y " + Y("Hero"));
        Assert.Equal("jump", HeroAnim);
        Assert.Equal(1, Play.Count("plays sfx_jump"));

        float y = Y("Hero");
        Play.Do("tap", "wait 10");
        Assert.Equal("jump2", HeroAnim);
        Assert.Equal(2, Play.Count("plays sfx_jump"));
        // The second tap in the air plays "jump2" and lifts the hero at least 0.8 higher than at
        // the first check.
        Assert.True(Y("Hero") > y + 0.8f, $"hero y {y} -> {Y("Hero")}");
    }

    [Fact]
    public void PauseStopsTheGameAndShowsThePanelAndResumeGoesOn()
    {
        ToRun();
        Play.Do("wait 60", "click PauseButton");
        Assert.True(GameManager.gameManage._is_pause_game);
        Play.Do("wait 70");
        // After 70 frames, the pause buttons have slid to an anchored y of -30 and the dark
        // overlay has reached alpha 179/255.
        Assert.Equal(-30f, ((RectTransform)Play.Find("PauseButtons").transform).anchoredPosition.y, 1);
        Assert.Equal(179f / 255f, Play.Get<Image>("PauseDark").color.a, 3);
        float x = X("Hero");
        int score = Score;
        Play.Do("wait 30");
        // Exact equality: while paused, neither the hero nor the score may change at all.
        Assert.Equal(x, X("Hero"));
        Assert.Equal(score, Score);

        // The buttons slide away first, then the dark fades out.
        Play.Do("click PauseButtons/Resume", "wait 44");
        // After 44 frames, the dark overlay is part way through its fade, between 0.2 and 0.5
        // alpha.
        Assert.InRange(Play.Get<Image>("PauseDark").color.a, 0.2f, 0.5f);
        Play.Do("wait 26");
        Assert.False(GameManager.gameManage._is_pause_game);
        Assert.Null(Host.Find("PauseButtons"));
        Assert.Null(Host.Find("PauseDark"));
        Play.Do("wait 30");
        Assert.True(X("Hero") > x + 1, $"hero {x} -> {X("Hero")}");
    }

    [Fact]
    public void F5SlowsTheGameToATenthAndF6RestoresIt()
    {
        ToRun();
        Play.Do("key f5");
        Assert.Equal(0.1f, Time.timeScale, 3);
        float x = X("Hero");
        Play.Do("wait 60");
        float slow = X("Hero") - x;
        Play.Do("key f6");
        Assert.Equal(1f, Time.timeScale);
        x = X("Hero");
        Play.Do("wait 60");
        float normal = X("Hero") - x;
        // Speed also rises during the run, so the slow distance is checked in a band of 0.05 to
        // 0.2 of the normal distance rather than at exactly a tenth.
        Assert.InRange(slow, normal * 0.05f, normal * 0.2f);
    }

    [Fact]
    public void NormalOnMekongTakesItsCountsFromTheSheetAndHardSegmentsLeaveTheirGap()
    {
        ToGame(1, "drag -600", "wait 120", "click Map1/HardNoneActive");
        var row = Design._SheetMekong._propertyDetail[1];
        Assert.Equal("Normal", row.GameMode);
        // The level built after the menu commands must match sheet row 1, whose GameMode is
        // Normal.
        AssertLevel("Mekong", row.SegEasy, row.SegMedium, row.SegHard);
        Assert.True(Play.Printed("MusicChanel plays bgm_mekong"));

        List<GameObject> segs = Segments();
        int h = segs.FindIndex(s => s.name.StartsWith("Mekong_Hard_"));
        var (start, end) = Markers(segs[h]);
        Assert.Equal(2f, end.numTypeExp);
        // This span runs between the markers' outer edges, 0.6 past each centre. With numTypeExp 2
        // the next segment starts a further 2 * 1.2 = 2.4 to the right; for markers 6 apart, that
        // is 7.2 + 2.4 = 9.6.
        float span = end.transform.localPosition.x - start.transform.localPosition.x + 1.2f;
        Assert.Equal(span + 2.4f, segs[h + 1].transform.position.x - segs[h].transform.position.x, 3);
    }

    [Fact]
    public void AThirdTapInTheAirDoesNothingUntilTheHeroLands()
    {
        ToRun();
        Play.Do("tap", "wait 10", "tap", "wait 10");
        float vy = Body.velocity.y, gravity = Body.gravityScale;
        Play.Do("tap");
        Assert.Equal(2, Play.Count("plays sfx_jump"));
        // A third tap in the air adds no jump sound and no lift: vertical velocity keeps falling
        // and gravityScale is unchanged.
        Assert.True(Body.velocity.y < vy, $"velocity y {vy} -> {Body.velocity.y}");
        Assert.Equal(gravity, Body.gravityScale);

        Play.Do("wait 90");
        // After 90 frames the hero is back on the ground near y 0, and a tap jumps again.
        Assert.Equal(0f, Y("Hero"), 1);
        Play.Do("tap", "wait 10");
        Assert.Equal(3, Play.Count("plays sfx_jump"));
        Assert.True(Y("Hero") > 0.5f, "hero y " + Y("Hero"));
    }

    [Fact]
    public void PauseIsRefusedBeforeTheRunStartsAndAfterItEnds()
    {
        ToGame();
        AssertPauseRefused();

        Play.Do("click Exit", "wait 160");
        // The loop waits up to 100 * 30 = 3000 frames, 50 s of game time, for the run to leave the
        // NORMAL state.
        for (int i = 0; i < 100 && PlayerController.player.GetGameStatus() == (int)PlayerController.enumgameState.GAME_STATE_NORMAL; i++) Play.Do("wait 30");
        Assert.NotEqual((int)PlayerController.enumgameState.GAME_STATE_NORMAL, PlayerController.player.GetGameStatus()); // lost on the third hit
        AssertPauseRefused();
    }
}

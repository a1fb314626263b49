// Gameplay through the GamePlay scene example/ builds: trash and bins, monsters and obstacles, the
// win and lose endings with their result tally, skip, replay/home/start, share; then the rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Spine.Unity;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ResultTests
{
    /// <summary>
    /// The static hero of the current GamePlay scene, read again after every load.
    /// </summary>
    static PlayerController Hero => PlayerController.player;

    static string Txt(string path) => Play.Get<Text>(path).text;

    /// <summary>
    /// A figure on screen; a tally row left blank (its score was 0, so it never counted) reads 0.
    /// </summary>
    static int Num(string path) => Txt(path) == "" ? 0 : int.Parse(Txt(path));

    /// <summary>
    /// The name of track 0's current animation on the first SkeletonAnimation under the object.
    /// </summary>
    static string Anim(GameObject g) => g.GetComponentInChildren<SkeletonAnimation>().state.GetCurrent(0).Animation.Name;

    /// <summary>
    /// Reads the design sheet's hard column scaled by 100 and truncated by the int cast, so 2.5
    /// becomes 250.
    /// </summary>
    static int HardSheet(int row) => (int)(GameDesign.Instance._FileLevelDesign._SheetGeneral._propertyDetail[row].Value_Hard * 100);

    /// <summary>
    /// The four tally rows whose sum the tests compare with the total.
    /// </summary>
    static readonly string[] Rows = { "RunScoreText", "TrashScoreText", "EnemyScoreText", "BonusScoreText" };

    /// <summary>
    /// Starts, skips the intro comic, picks the cheat level (-1: no cheat) and mode button, plays
    /// Sapa, leaves the tutorial and runs until the hero is running.
    /// </summary>
    static void Run(int cheat = 0, string mode = null, bool keepSave = false)
    {
        // A fresh save folder unless keepSave is set, which reuses the last one.
        Play.Start(keepSave);
        // Set in memory so the Play click skips the intro comic.
        SaveDataController.instance.saveDetail._has_show_intro_story = true;
        // A cheat value of -1 never opens the panel; 0 opens it without stepping the level.
        if (cheat >= 0) Play.Do("click CheatButton");
        for (int i = 0; i < cheat; i++) Play.Do("click CheatPanel/Right");
        if (mode != null) Play.Do("click Map0/" + mode + "NoneActive");
        // 400 frames let the scene load and the tutorial show; Exit closes the tutorial, and 150
        // frames get the hero running (status 0).
        Play.Do("click Map0/Play", "wait 400", "click Exit", "wait 150");
        Assert.Equal(0, Hero.GetGameStatus());
    }

    static void Until(Func<bool> done, int frames = 3000)
    {
        // Polls one frame at a time and stops as soon as the condition holds. The final assert
        // reports the frame limit when it never holds.
        for (int i = 0; i < frames && !done(); i++) Host.Frames(1);
        Assert.True(done(), "not reached in " + frames + " frames");
    }

    static List<GameObject> Tagged(string tag) =>
        Host.Objects().Where(g => g.activeInHierarchy && g.tag == tag).OrderBy(g => g.transform.position.x).ToList();

    /// <summary>
    /// Drops the hero far below the level while keeping its x.
    /// </summary>
    static void Fall() => Hero.transform.position = new Vector3(Hero.transform.position.x, -5, 0);

    /// <summary>
    /// The tally is done once the result panel is up and the skip button, present only while
    /// counting, is gone.
    /// </summary>
    static void TallyDone() => Until(() => Host.Find("Result") != null && Host.Find("SkipButton") == null);

    /// <summary>
    /// Compares popup texts with the score truncated to an int.
    /// </summary>
    static bool PopUp(float score) =>
        Host.Objects().Any(g => g.activeInHierarchy && g.name == "ScorePlusText" && g.GetComponent<Text>().text == ((int)score).ToString());

    /// <summary>
    /// Puts the hero on top of a monster once it is near, so that it lands on it.
    /// </summary>
    static void LandOn(GameObject monster)
    {
        // Waits until the monster is within 1.5 units ahead, sets the hero 0.82 above it, then
        // allows 30 frames for its die animation.
        Until(() => monster.transform.position.x - Hero.transform.position.x < 1.5f);
        Hero.transform.position = monster.transform.position + new Vector3(0, 0.82f, 0);
        Until(() => Anim(monster) == "die", 30);
    }

    [Fact]
    public void TrashFliesIntoTheNearestBinAheadWithARisingComboAndSwingTrashSpinsAway()
    {
        Run();
        List<GameObject> bins = Tagged("Recycle");
        GameObject first = Tagged("Item").First();
        // The first two pieces are thrown before the hero is moved.
        Until(() => Play.Count("sfx_throwing_trash") == 2);
        // Past the first bin the third piece goes to the second one.
        Hero.transform.position = new Vector3(bins[0].transform.position.x + 0.1f, 0, 0);
        Until(() => Play.Printed("sfx_score_x1"));
        Assert.Equal("02_jump", Anim(bins[0]));
        Until(() => PopUp(GameDefineConst.CACHE_SCORE_OF_TRASH), 20);
        Until(() => Play.Count("sfx_score_") == 3, 60);
        Assert.True(first == null);
        Assert.Equal("02_jump", Anim(bins[1]));
        // Two throws at the same bin give x1 then x2; the change of bin starts the combo over at
        // x1.
        Assert.Equal(new[] { "x1", "x2", "x1" }, Host.Output.Where(l => l.Contains("sfx_score_")).Select(l => l.Substring(l.Length - 2)));
        Play.Do("wait 70");
        // Both bins return to idle by 70 frames later.
        Assert.Equal("01_idle", Anim(bins[0]));
        Assert.Equal("01_idle", Anim(bins[1]));

        // A swing piece further on: spun and dropped away, its score added at once.
        GameObject swing = Tagged("Item").First(g => g.name.StartsWith("trashSwing") && g.transform.position.x > Hero.transform.position.x + 1);
        int kills = Play.Count("sfx_kill_monster"), before = 0;
        // Records the score each frame until the kill sound appears, so `before` holds the score
        // from the frame before the hit.
        Until(() => { bool hit = Play.Count("sfx_kill_monster") > kills; if (!hit) before = Num("Score"); return hit; });
        // The gain is the trash score plus up to 2, allowing for run score added in the same
        // frames.
        Assert.InRange(Num("Score") - before, (int)GameDefineConst.CACHE_SCORE_OF_TRASH, (int)GameDefineConst.CACHE_SCORE_OF_TRASH + 2);
        Play.Do("wait 20");
        Assert.NotEqual(0f, swing.transform.localEulerAngles.z);
        Play.Do("wait 40");
        // The swing piece is rotated 20 frames after the hit and destroyed by 60.
        Assert.True(swing == null);
    }

    [Fact]
    public void StompingAMonsterScoresAndBouncesWhileAnObstacleCostsALifeStunsAndProtects()
    {
        // Without the cheat, the default level meets an obstacle first.
        Run(cheat: -1);
        GameObject obstacle = Tagged("obstacle").First(), monster = Tagged("Enemy").First();
        SkeletonAnimation hero = Play.Get<SkeletonAnimation>("HeroSkeleton");
        Until(() => Play.Printed("sfx_hit_monster"));
        Assert.Equal("stun", Anim(Hero.gameObject));
        // The hit stuns the hero and disables the obstacle's collider so it cannot hit again. The
        // hero's alpha then drops below 1 while it flickers.
        Assert.False(obstacle.GetComponent<CapsuleCollider2D>().enabled);
        Until(() => hero.skeleton.A < 1, 20);
        Play.Do("wait 70");
        // One life icon fades out and the next stays full.
        Assert.Equal(0f, Play.Alpha("Live3"));
        Assert.Equal(1f, Play.Alpha("Live2"));
        Play.Do("wait 60");
        // Once the protection ends, the hero is fully opaque and running again.
        Assert.Equal(1f, hero.skeleton.A);
        Assert.Equal("run", Anim(Hero.gameObject));

        LandOn(monster);
        // Landing on a monster shows its score popup, bounces the hero above y 1.8, costs no life,
        // and destroys the monster within 90 frames.
        Assert.True(PopUp(GameDefineConst.CACHE_SCORE_OF_MONSTER));
        Play.Do("wait 15");
        Assert.True(Hero.transform.position.y > 1.8f, "bounce to " + Hero.transform.position.y);
        Assert.Equal(1f, Play.Alpha("Live2"));
        Play.Do("wait 90");
        Assert.True(monster == null);
    }

    [Fact]
    public void LosingTheLastLifeShowsTheLoseBannerTalliesSavesReportsAndRanks()
    {
        Run(cheat: -1);
        // The lose music plays after the last life is lost.
        Until(() => Play.Printed("MusicChanel plays bgm_lose"));
        SkeletonGraphic banner = Play.Get<SkeletonGraphic>("animLose");
        // The lose banner plays "animation" while the win banner stays disabled.
        Assert.True(banner.enabled && banner.AnimationState.GetCurrent(0).Animation.Name == "animation");
        Assert.False(Play.Get<SkeletonGraphic>("animCompleted").enabled);
        Play.Do("wait 70");
        Assert.Equal(0f, Play.Alpha("Live1"));

        TallyDone();
        int total = Num("TotalScoreText");
        Assert.Equal(Rows.Sum(Num), total);
        Assert.True(Num("RunScoreText") > 0 && Num("TrashScoreText") > 0 && Num("BonusScoreText") > 0);
        // On a first play the total becomes the best and is saved as the first scoreLevelVer1
        // entry.
        Assert.Equal(total, Num("TotalScoreBestText"));
        Assert.Contains("\"scoreLevelVer1\":[" + total + ",", File.ReadAllText(Play.SavePath));
        Play.Do("wait 5");
        // Five frames later the rank label shows the player's place, and the log shows the new
        // best was reported to the easy board.
        Assert.Equal("Nhất", Txt("LeaderboardRank/RankText"));
        Assert.True(Play.Printed("reported to lb_sapa_easy for p_Tester, new best"));
    }

    [Fact]
    public void AFallOrTheCameraDriftAlsoLoses()
    {
        Run();
        // Falling ends the run within 2 frames.
        Fall();
        Play.Do("wait 2");
        Assert.True(Play.Get<SkeletonGraphic>("animLose").enabled);
        Assert.True(Play.Printed("plays sfx_game_over"));

        Run();
        // Moving the camera 4 units ahead of the hero also ends the run.
        Camera.main.transform.position += new Vector3(4, 0, 0);
        Play.Do("wait 2");
        Assert.True(Play.Get<SkeletonGraphic>("animLose").enabled);
        Assert.True(Play.Printed("plays sfx_game_over"));
    }

    [Fact]
    public void ReachingHomeShowsTheWinBannerAndFireworksThenTallies()
    {
        Run();
        Until(() => Play.Printed("plays sfx_level_complete"));
        // The win starts once the hero reaches the home x.
        Assert.True(Hero.transform.position.x >= Hero.GetHomePosX());
        SkeletonGraphic banner = Play.Get<SkeletonGraphic>("animCompleted");
        Assert.True(banner.enabled && banner.AnimationState.GetCurrent(0).Animation.Name == "01_appear");
        Assert.False(Play.Get<SkeletonGraphic>("animLose").enabled);
        // The win music follows within 200 frames, with the firework rain and at least one of the
        // three bursts playing.
        Until(() => Play.Printed("MusicChanel plays bgm_win"), 200);
        Assert.True(Play.Get<ParticleSystem>("FireworkRain").isPlaying);
        Assert.Contains(new[] { "Firework1", "Firework2", "Firework3" }, f => Play.Get<ParticleSystem>(f).isPlaying);

        TallyDone();
        Assert.Equal(Rows.Sum(Num), Num("TotalScoreText"));
        Assert.True(Num("TrashScoreText") > 0 && Num("BonusScoreText") > 0);
    }

    [Fact]
    public void AClickDuringTheTallyJumpsToTheFinalFigures()
    {
        Run();
        Until(() => Play.Printed("sfx_score_x2"));
        Fall();
        // A click this early leaves the run row blank and the skip button shown.
        Play.Do("wait 60", "click Result");
        Assert.Equal("", Txt("RunScoreText"));
        Assert.True(Play.Find("SkipButton").activeSelf);

        Until(() => Txt("RunScoreText") != "");
        Assert.Equal("", Txt("TrashScoreText"));
        // A click once the rows are counting fills every row at once and removes the skip button.
        // The buttons sit at y 0, and no figure changes afterwards.
        Play.Do("click Result");
        Assert.Null(Host.Find("SkipButton"));
        int total = Num("TotalScoreText");
        Assert.Equal(Rows.Sum(Num), total);
        Assert.True(Num("TrashScoreText") > 0 && Num("BonusScoreText") > 0);
        Assert.Equal(total, Num("TotalScoreBestText"));
        Assert.Equal(0f, ((RectTransform)Play.Find("ResultBt").transform).anchoredPosition.y);
        string[] figures = Rows.Select(Txt).ToArray();
        Play.Do("wait 30");
        Assert.Equal(figures, Rows.Select(Txt));
        Assert.Equal(total, Num("TotalScoreText"));
    }

    [Fact]
    public void ReplayAndHomeFromResultAndPausePanelsAndTheStartButton()
    {
        // Clicks a button, expects the overlay within 20 frames, and expects the scene's load
        // count to reach `times` by 60 frames more. It then waits 300 frames so the next step
        // starts in a settled scene.
        void Loads(string button, string scene, int times)
        {
            Play.Do("click " + button, "wait 20");
            Assert.True(Play.Alpha("LoadingScence") > 0);
            Play.Do("wait 60");
            Assert.Equal(times, Play.Count("[scene] " + scene + " loaded"));
            Play.Do("wait 300");
        }
        void Pause() => Play.Do("click PauseButton", "wait 40");

        Run();
        Fall();
        Play.Do("wait 200", "click Result");
        // Run already loaded GamePlay once and Play.Start loaded Menu once, so the counts continue
        // from 2.
        Loads("ResultBt/Replay", "GamePlay", 2);
        Pause();
        Loads("PauseButtons/Home", "Menu", 2);
        Loads("Map0/Play", "GamePlay", 3);
        Pause();
        Loads("PauseButtons/Replay", "GamePlay", 4);
        Fall();
        Play.Do("wait 200", "click Result");
        Loads("ResultBt/Home", "Menu", 3);

        Loads("Map0/Play", "GamePlay", 5);
        Play.Do("wait 60");
        Assert.True(Num("Score") > 0);
        int segments = Host.Objects().Count(g => g.name == "Sapa_End(Clone)");
        // The start button hides itself and resets the score to 0. It also spawns another set of
        // end segments next to the existing ones, so their count doubles.
        Play.Do("click StartButton", "wait 50");
        Assert.Equal(0f, Play.Alpha("StartButton"));
        Assert.Equal(0, Num("Score"));
        Assert.Equal(2 * segments, Host.Objects().Count(g => g.name == "Sapa_End(Clone)"));
    }

    [Fact]
    public void ShareSavesAPngAndSendsTheScoreMessageWithTheShareEvent()
    {
        Run();
        Fall();
        Play.Do("wait 200", "click Result", "click ShareButton", "wait 2");
        // Sharing writes exactly one png into the save folder; its first eight bytes must match a
        // fixed header.
        string png = Directory.GetFiles(Play.SaveDir, "*.png").Single();
        Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, File.ReadAllBytes(png).Take(8));
        int best = SaveDataController.instance.saveDetail.scoreLevelVer1[0];
        Assert.True(Play.Printed("startActivity"));
        // The message carries the saved best for Sapa and the image's file path, and the share
        // event is logged.
        Assert.True(Play.Printed("EXTRA_TEXT, I scored " + best + " on the Sapa Run"));
        Assert.True(Play.Printed("file://" + png));
        Assert.True(Play.Printed("[analytics] SHARE share_click="));
        Assert.True(Play.Get<Image>("ShareButton").enabled && Play.Get<Image>("panelShare").enabled && Play.Get<Image>("ImgShare").enabled);
    }

    [Fact]
    public void ScoresByKindAreTheModesDesignValuesTimesAHundred()
    {
        // Superb is mode 2 (hard); Hard_0 has trash, a bin, a monster and an obstacle.
        Run(mode: "Superb");
        // Stomps one monster and scores one trash throw, then falls, so each row holds a single
        // award.
        LandOn(Tagged("Enemy").First());
        Until(() => Play.Printed("sfx_score_x1"));
        Fall();
        TallyDone();
        Assert.Equal(HardSheet(GameDefineConst.DEFINE_SCORE_OF_TRASH), Num("TrashScoreText"));
        Assert.Equal(HardSheet(GameDefineConst.DEFINE_SCORE_OF_MONSTER), Num("EnemyScoreText"));
        int percent = int.Parse(Txt("BonusScorePer").Trim('(', '%', ')'));
        // The bonus is the sheet value times the shown percent with integer division, so 500 at
        // 37% gives 185.
        Assert.Equal(HardSheet(GameDefineConst.DEFINE_SCORE_OF_BONUS) * percent / 100, Num("BonusScoreText"));
    }

    [Fact]
    public void ComboCountsUpOnTheSameBinAndStartsOverOnAnother()
    {
        Run();
        int before = Play.Count("sfx_score_");
        foreach (int bin in new[] { 3, 3, 3, 4, 3 })
        {
            // Calls the bin trigger directly. Repeats at bin 3 climb x1 to x3; bin 4 restarts at
            // x1, and going back to 3 restarts again.
            LevelManager.lvManager.SetActiveCollectTrash(bin);
            Play.Do("wait 20");
        }
        Assert.Equal(new[] { "x1", "x2", "x3", "x1", "x1" }, Host.Output.Where(l => l.Contains("sfx_score_")).Skip(before).Select(l => l.Substring(l.Length - 2)));
    }

    [Fact]
    public void AMonsterMetFromTheSideHurtsButOneLandedOnDies()
    {
        // One cheat step gives a level where the first monster is met side-on.
        Run(cheat: 1);
        List<GameObject> monsters = Tagged("Enemy");
        Until(() => Play.Printed("sfx_hit_monster"));
        // A side-on hit neither kills the monster nor scores it; it disables its collider and
        // costs a life.
        Assert.NotEqual("die", Anim(monsters[0]));
        Assert.False(monsters[0].GetComponent<CapsuleCollider2D>().enabled);
        Assert.False(PopUp(GameDefineConst.CACHE_SCORE_OF_MONSTER));
        Play.Do("wait 70");
        Assert.Equal(0f, Play.Alpha("Live3"));
        // Landing on the second monster costs no further life.
        LandOn(monsters[1]);
        Play.Do("wait 70");
        Assert.Equal(1f, Play.Alpha("Live2"));
    }

    [Fact]
    public void NoLifeIsLostWhileInvulnerable()
    {
        Run(cheat: -1);
        List<GameObject> monsters = Tagged("Enemy");
        Until(() => Play.Printed("sfx_hit_monster"));
        // The first monster is moved into the hero during the protection after the first hit; its
        // collider is off and no second hit counts.
        monsters[0].transform.position = Hero.transform.position + new Vector3(1.5f, 0, 0);
        Play.Do("wait 60");
        Assert.False(monsters[0].GetComponent<CapsuleCollider2D>().enabled);
        Assert.Equal(1, Play.Count("sfx_hit_monster"));
        Play.Do("wait 80");
        Assert.Equal(1f, Play.Alpha("Live2"));

        // After the protection ends, the second monster does hit and takes another life.
        monsters[1].transform.position = Hero.transform.position + new Vector3(1.5f, 0, 0);
        Play.Do("wait 90");
        Assert.Equal(2, Play.Count("sfx_hit_monster"));
        Assert.Equal(0f, Play.Alpha("Live2"));
    }

    [Fact]
    public void ASecondLossInTheSameSceneHoldsTheBannerAsLongAndTalliesAgain()
    {
        Run();
        Fall();
        float start = Time.time;
        TallyDone();
        float first = Time.time - start;
        int total = Num("TotalScoreText");
        start = Time.time;
        // Triggers the lose effect again in the same scene. The banner and tally take the same
        // time, within 0.1 s, and reach the same total.
        EffectManager.effectManage.SetEffectType((int)EffectManager.enumEffectType.EFFECT_TYPE_YOU_LOSE);
        TallyDone();
        Assert.InRange(Time.time - start, first - 0.1f, first + 0.1f);
        Assert.Equal(total, Num("TotalScoreText"));
    }

    [Fact]
    public void ANewBestIsReportedAndRankedWithoutTheSaveController()
    {
        Run(cheat: -1);
        // With the save controller gone, the new best is still reported and ranked.
        SaveDataController.instance = null;
        Until(() => Play.Printed("MusicChanel plays bgm_lose"));
        TallyDone();
        Play.Do("wait 5");
        Assert.True(Play.Printed("reported to lb_sapa_easy for p_Tester, new best"));
        Assert.Equal("Nhất", Txt("LeaderboardRank/RankText"));
    }

    [Fact]
    public void TheBestScoreIsReplacedOnlyByABetterOne()
    {
        Play.Start();
        SaveDataController.instance.saveDetail.scoreLevelVer1[0] = 999999;
        // Saves a best of 999999 before the run that reloads it.
        SaveDataController.instance.DataSave();
        Run(keepSave: true);
        Fall();
        TallyDone();
        Assert.True(Num("TotalScoreText") < 999999);
        Assert.Equal(999999, Num("TotalScoreBestText"));
        Assert.Contains("\"scoreLevelVer1\":[999999,", File.ReadAllText(Play.SavePath));
        // A lower total keeps 999999 as the best on screen and in the save, and nothing is
        // reported to the board.
        Assert.False(Play.Printed("reported to lb_sapa_easy"));
    }
}

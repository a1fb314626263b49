/*
 * Drives the leaderboard panel and the Play Games service end to end. Each test starts the game
 * with Play.Start and writes the service's JSON board data into that run's save folder with
 * Boards. It then clicks and waits through Play.Do and reads rows back by child name and by their
 * Rank, Name and Score texts. The signed-in player's own entry comes from the saved best scores,
 * indexed as map times three plus mode, rather than from the board file. The other tests call the
 * service directly for cloud saves, score reports, rank lookups and manual sign-in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using GooglePlayGames.BasicApi.SavedGame;
using Pine.Unity;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LeaderboardTests
{
    /// <summary>
    /// Reads the static instance that Play.Start creates, so it is only meaningful after a start.
    /// </summary>
    static GoogleService Service => GoogleService._this;

    /// <summary>
    /// The player's saved bests, one slot per map and mode (slot = map * 3 + mode). Boards never
    /// writes the player's score, so each test sets the slot it needs here.
    /// </summary>
    static int[] Best => SaveDataController.instance.saveDetail.scoreLevelVer1;

    /// <summary>
    /// Writes the Play Games service's data: the named players (the signed-in Tester among them)
    /// and each board's scores, as "board" → (name, score) pairs.
    /// </summary>
    static void Boards(params (string board, string name, long score)[] scores)
    {
        // The signed-in player always has a profile entry, even when no seeded score names them.
        var players = new Dictionary<string, string> { ["p_Tester"] = "Tester" };
        var boards = new Dictionary<string, Dictionary<string, object>>();
        foreach (var s in scores)
        {
            // Ids are "p_" plus the name, so a repeated name reuses one player entry.
            players["p_" + s.name] = s.name;
            if (!boards.ContainsKey(s.board)) boards[s.board] = new Dictionary<string, object>();
            // A second score for the same name on the same board overwrites the first. The
            // timestamp is fixed, so nothing depends on the clock.
            boards[s.board]["p_" + s.name] = new { Value = s.score, Date = new DateTime(2024, 1, 1) };
        }
        // SaveDir changes with every fresh Play.Start, so Boards must run after the start and
        // before the first board load it should affect.
        File.WriteAllText(Path.Combine(Play.SaveDir, "playgames.json"),
            JsonSerializer.Serialize(new { Players = players, Leaderboards = boards }));
    }

    static Transform Content => Play.Find("LbScroll/Content").transform;

    /// <summary>
    /// Names in sibling order, which is display order, for example user_1 to user_4.
    /// </summary>
    static string[] RowNames => Enumerable.Range(0, Content.childCount).Select(i => Content.GetChild(i).name).ToArray();

    /// <summary>
    /// Joins the three text children with spaces, giving strings such as "2 Tester 400".
    /// </summary>
    static string Row(string row) =>
        string.Join(" ", new[] { "Rank", "Name", "Score" }.Select(f => Play.Get<Text>(row + "/" + f).text));

    [Fact]
    public void RankOpensWithSpinnerRowsAndMyRowSwitchesModeAndCloses()
    {
        Play.Start();
        // With Best[0] = 400, the player falls between the 500 and 300 entries of the easy board.
        Boards(("lb_sapa_easy", "Alice", 500), ("lb_sapa_easy", "Bob", 300), ("lb_sapa_easy", "Carol", 100),
            ("lb_sapa_normal", "Dave", 900));
        Best[0] = 400;
        Best[1] = 50;

        // Five frames in, the spinner is showing and no rows exist yet, because the load finishes
        // only after several frames.
        Play.Do("click Map0/Rank", "wait 5");
        Assert.True(Play.Alpha("Waiting") > 0);
        Assert.Equal(0, Content.childCount);
        Play.Do("wait 40");
        // Three seeded rows plus the player inserted at rank 2. That pushes 300 to rank 3 and 100
        // to rank 4, so row user_3 is not the player's.
        Assert.Equal(new[] { "user_1", "user_2", "user_3", "user_4" }, RowNames);
        Assert.Equal("1 Alice 500", Row("Content/user_1"));
        Assert.Equal("2 Tester 400", Row("Content/user_2"));
        Assert.Equal("4 Carol 100", Row("Content/user_4"));
        // The pinned row repeats the player's own rank, name and score apart from the list.
        Assert.Equal("2 Tester 400", Row("MyRow/myInfo"));
        Assert.Equal(0f, Play.Alpha("Waiting"));
        Assert.Equal(1f, Play.Alpha("Leaderboard"));
        Assert.True(Play.Printed("[analytics] show_leaderboard Sapa_easy"));

        // This button loads the board reported as Sapa_normal and uses Best[1] = 50. That is below
        // the only seeded 900, so the player is rank 2 of 2.
        Play.Do("click LeaderboardPanel/HardNoneActive", "wait 45");
        Assert.Equal(new[] { "user_1", "user_2" }, RowNames);
        Assert.Equal("1 Dave 900", Row("Content/user_1"));
        Assert.Equal("2 Tester 50", Row("MyRow/myInfo"));
        Assert.True(Play.Printed("[analytics] show_leaderboard Sapa_normal"));

        // Closing fades the panel to zero and stops it catching raycasts, so it cannot block menu
        // clicks.
        Play.Do("click LbClose", "wait 25");
        Assert.Equal(0f, Play.Alpha("Leaderboard"));
        Assert.False(Play.Get<CanvasGroup>("Leaderboard").blocksRaycasts);
    }

    [Fact]
    public void RankLookupReportsTheSavedBestThenGivesItsPlaceAfterTheScoresArrive()
    {
        Play.Start();
        Boards(("lb_mekong_hard", "Alice", 500), ("lb_mekong_hard", "Bob", 300));
        // Slot 1 * 3 + 2 = 5 is the one GetLeaderBoardRank(1, 2) reads, matching the
        // lb_mekong_hard board seeded above.
        Best[1 * 3 + 2] = 400;
        (bool ok, int rank)? got = null;
        LeaderBoardController.instance.GetLeaderBoardRank(1, 2, (ok, rank) => got = (ok, rank));
        // The callback has not run yet; the rank only arrives after frames pass.
        Assert.Null(got);
        Play.Do("wait 35");
        // 400 sits between 500 and 300, so the rank is 2.
        Assert.Equal((true, 2), got);
    }

    [Fact]
    public void CloudSaveCommitsAndReadsBackTheBytes()
    {
        Play.Start();
        // The value 250 checks that a byte above 127 survives the round trip.
        byte[] data = { 1, 2, 3, 250 };
        var statuses = new List<SavedGameRequestStatus>();
        ISavedGameMetadata opened = null, committed = null;
        byte[] read = null;
        // The next line uses `opened` straight away, so the test needs each cloud callback to run
        // before its call returns.
        Service.CheckDataFromCloud((s, m) => { statuses.Add(s); opened = m; });
        Service.SynDataToCloud(opened, data, (s, m) => { statuses.Add(s); committed = m; });
        // The commit records one minute of played time, and the second open reads the same value
        // back.
        Assert.Equal(TimeSpan.FromMinutes(1), committed.TotalTimePlayed);
        Service.CheckDataFromCloud((s, m) => { statuses.Add(s); opened = m; });
        Service.ReadDataFromCloud(opened, (s, bytes) => { statuses.Add(s); read = bytes; });
        Assert.All(statuses, s => Assert.Equal(SavedGameRequestStatus.Success, s));
        // Two opens, one commit and one read, all Success.
        Assert.Equal(4, statuses.Count);
        Assert.Equal(data, read);
        Assert.Equal(TimeSpan.FromMinutes(1), opened.TotalTimePlayed);
    }

    [Fact]
    public void WithoutSignInScoresAreNotReportedAndTheBoardStaysEmpty()
    {
        // An empty player name leaves the service signed out.
        Play.Start(player: "");
        Assert.False(Service.IsAuthenticated());
        bool? reported = null;
        Service.ReportScore(100, "lb_sapa_easy", ok => reported = ok);
        // Without sign-in, the report callback fires at once with false.
        Assert.False(reported);

        Play.Do("click Map0/Rank", "wait 45");
        Assert.Equal(0, Content.childCount);
        // No active pinned row exists, not even an empty one.
        Assert.Null(Host.Find("myInfo"));
        Assert.Equal(0f, Play.Alpha("Waiting"));
        // Even with no data, the spinner ends hidden and stops catching clicks.
        Assert.False(Play.Get<Image>("Waiting").raycastTarget);
    }

    [Fact]
    public void PlayerBelowTheHundredRowsLoadedIsAddedAfterThemWithHisRank()
    {
        Play.Start();
        // One hundred scores from 1001 to 1100, all above the player's 10, so the top row is the
        // 1100 entry.
        Boards(Enumerable.Range(1, 100).Select(i => ("lb_sapa_easy", "P" + i, 1000L + i)).ToArray());
        Best[0] = 10;
        Play.Do("click Map0/Rank", "wait 45");
        // One hundred loaded rows plus the player, appended last with rank 101.
        Assert.Equal(101, Content.childCount);
        Assert.Equal("1 P100 1100", Row("Content/user_1"));
        Assert.Equal("101 Tester 10", Row("Content/user_101"));
        Assert.Equal("101 Tester 10", Row("MyRow/myInfo"));
    }

    [Fact]
    public void EmptyBoardGivesOnlyThePlayerUnrankedShownAsNA()
    {
        Play.Start();
        Play.Do("click Map0/Rank", "wait 45");
        // LeaderBoardLoad always reports first, so a board without the player is loaded directly.
        EX_Function.instance.ClearListUserRecord();
        bool? loaded = null;
        // Repeats the panel's load steps on a board that has no scores: load the scores, then
        // fetch profiles and fill the rows.
        Service.LoadScore("lb_hcm_hard", ok =>
        {
            loaded = ok;
            Service.LoadUsersProfile(EX_Function.instance.ListUserRecord, _ => EX_Function.instance.AddUserProfileToUI());
        });
        (bool ok, int rank)? got = null;
        Service.GetUserLeaderBoardRank("lb_hcm_hard", (ok, rank) => got = (ok, rank));
        Play.Do("wait 35");
        Assert.True(loaded);
        Assert.Equal(new[] { "user_0" }, RowNames);
        // The player, absent from the board, is shown unranked as N/A with a score of 0.
        Assert.Equal("N/A Tester 0", Row("Content/user_0"));
        Assert.Equal("N/A Tester 0", Row("MyRow/myInfo"));
        // A lookup that succeeds but finds no entry gives rank 0 with ok true.
        Assert.Equal((true, 0), got);
    }

    [Fact]
    public void AFailedScoreLoadGivesFailureAndNoRecords()
    {
        Play.Start();
        EX_Function.instance.ClearListUserRecord();
        bool? loaded = null;
        (bool ok, int rank)? got = null;
        // An empty board id makes the load fail.
        Service.LoadScore("", ok => loaded = ok);
        Service.GetUserLeaderBoardRank("", (ok, rank) => got = (ok, rank));
        Play.Do("wait 35");
        Assert.False(loaded);
        Assert.Empty(EX_Function.instance.ListUserRecord);
        // A failed lookup gives (false, 0) and leaves the record list empty.
        Assert.Equal((false, 0), got);
    }

    [Fact]
    public void SwitchingModeWhileTheSpinnerFadesOutShowsItForTheNewLoad()
    {
        Play.Start();
        // At frame 33 the spinner is partway through fading out after the first load.
        Play.Do("click Map0/Rank", "wait 33");
        Assert.InRange(Play.Alpha("Waiting"), 0.05f, 0.95f);
        // A new load puts the spinner back at full alpha mid-fade, and it still ends hidden with
        // input released.
        Play.Do("click LeaderboardPanel/HardNoneActive", "wait 20");
        Assert.Equal(1f, Play.Alpha("Waiting"));
        Play.Do("wait 60");
        Assert.Equal(0f, Play.Alpha("Waiting"));
        Assert.False(Play.Get<Image>("Waiting").raycastTarget);
    }

    [Fact]
    public void ManualSignInAfterAFailureOpensThePlayGamesScreensAndAchievements()
    {
        Play.Start(player: "");
        bool? achieved = null;
        // Signed out, the leaderboard screen only logs a failure and the achievement report
        // returns false.
        Service.ShowLeaderBoard();
        Service.ReportAchivement("ach_first_run", 100, ok => achieved = ok);
        Assert.True(Play.Printed("ShowLeaderBoard fail -> not login"));
        Assert.False(achieved);

        // Play.Start passes the player name through this variable, so manual sign-in picks up the
        // new name.
        Environment.SetEnvironmentVariable("PLAY_GAMES_PLAYER", "Zoe");
        bool? signedIn = null;
        Service.SignInManual(ok => signedIn = ok);
        Assert.True(signedIn);
        Assert.True(Service.IsAuthenticated());

        Service.ShowLeaderBoard();
        Service.ReportAchivement("ach_first_run", 100, ok => achieved = ok);
        // Once signed in, both screens log the player's name, and the achievements screen lists
        // the reported achievement with its value.
        Service.ShowAchievements();
        Assert.True(achieved);
        Assert.True(Play.Printed("Play Games: leaderboards UI shown for Zoe"));
        Assert.True(Play.Printed("Play Games: achievements UI shown for Zoe: ach_first_run 100"));
    }
}

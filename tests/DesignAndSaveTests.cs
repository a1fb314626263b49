/*
 * Checks four things: the shipped design tables load with the expected values, LevelManager's
 * private segment-count lookups read those tables by map and mode, and the save file is written on
 * first start. It also checks that a saved score survives a relaunch with keepSave, that a corrupt
 * file is replaced by a fresh one, and that Quart.EaseInOut follows its curve. Each test begins
 * from Play.Start, and private or non-public members are reached through reflection.
 */
using System.IO;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

public class DesignAndSaveTests
{
    static GameDesign.FileLevelDesign Level => GameDesign.Instance._FileLevelDesign;

    static int Segments(string method, params object[] args)
    {
        // Calls the private method by reflection on a LevelManager added to a new GameObject and
        // unboxes its int result.
        MethodInfo m = typeof(LevelManager).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic);
        return (int)m.Invoke(new GameObject("LevelManager").AddComponent<LevelManager>(), args);
    }

    [Fact]
    public void ShippedDesignDataGivesEachSheetsValues()
    {
        Play.Start();
        Assert.True(GameDesign.Instance._hasLoadAll);
        GameDesign.Instance.LoadAllData(); // a second load keeps the tables
        Assert.Equal(new[] { "Sapa", "Mekong", "HaLong", "HaNoi", "HCM" }, System.Array.ConvertAll(Level._SheetLevel_Speed._propertyDetail, p => p.Map));
        Assert.Equal(4.4f, Level._SheetLevel_Speed._propertyDetail[GameDefineConst.GAME_LEVEL_HALONG].Speed);
        Assert.Equal("Normal", Level._SheetMekong._propertyDetail[1].GameMode);
        Assert.Equal(2, Level._SheetMekong._propertyDetail[1].SegMedium);
        // Rows run map times 3 plus mode: HaNoi is map 3 in the order checked above and Hard is
        // mode 2, giving row 11.
        Assert.Equal("lb_hanoi_hard", GameDesign.Instance._FileLeaderBoard._SheetiOS._propertyDetail[3 * 3 + 2].GG_Leaderboard_ID);
        Assert.True(Level._SheetGeneral._propertyDetail[GameDefineConst.DEFINE_SCORE_PER_SECOND].Value_Easy >= 1);
    }

    [Fact]
    public void LevelManagerLooksUpSegmentCountsByMapAndMode()
    {
        Play.Start();
        // The expected 4 is that row's easy, medium and hard counts summed, with the medium count
        // of 2 checked in the test above.
        Assert.Equal(1 + 2 + 1, Segments("GetNumSegmentInLevel", GameDefineConst.GAME_LEVEL_MEKONG, 1));
        Assert.Equal(3, Segments("GetNumSegmentTypeInLevel", GameDefineConst.GAME_LEVEL_HCM, 2, 2));
        // Map 7 and, below, segment type 5 lie outside the tables, and both lookups give 0 for
        // them.
        Assert.Equal(0, Segments("GetNumSegmentInLevel", 7, 1));
        Assert.Equal(0, Segments("GetNumSegmentTypeInLevel", GameDefineConst.GAME_LEVEL_SAPA, 0, 5));
    }

    [Fact]
    public void SaveIsCreatedOnFirstStartAndLoadedBack()
    {
        Play.Start();
        string path = Path.Combine(Play.SaveDir, "Save.dat");
        Assert.True(File.Exists(path));
        SaveDataController.instance.saveDetail.scoreLevelVer1[7] = 1234;
        SaveDataController.instance.DataSave();
        Play.Start(keepSave: true);
        Assert.Equal(1234, SaveDataController.instance.saveDetail.scoreLevelVer1[7]);
        Assert.Equal(1, SaveDataController.instance.saveDetail.levelUnlockCur);
    }

    [Fact]
    public void CorruptSaveFallsBackToAFreshOne()
    {
        Play.Start();
        File.WriteAllText(Path.Combine(Play.SaveDir, "Save.dat"), "{not json");
        Play.Start(keepSave: true);
        // After the corrupt file, all 15 level scores are zero and the file on disk has been
        // overwritten by a version-0 save.
        Assert.Equal(new int[15], SaveDataController.instance.saveDetail.scoreLevelVer1);
        Assert.StartsWith("{\"version\":0", File.ReadAllText(Path.Combine(Play.SaveDir, "Save.dat")));
    }

    [Fact]
    public void QuartEaseInOutRunsFromStartToEndThroughTheMiddle()
    {
        MethodInfo ease = typeof(GameDesign).Assembly.GetType("Quart").GetMethod("EaseInOut");
        double At(double t) => (double)ease.Invoke(null, new object[] { t, 10.0, 20.0, 2.0 });
        Assert.Equal(10.0, At(0), 6);
        Assert.Equal(20.0, At(1), 6);
        Assert.Equal(30.0, At(2), 6);
        // With b 10, c 20 and d 2: t 2 is the end, b + c = 30. t 1 is the middle, 20. At t 0.5 the
        // curve has risen c/2 * 0.5^4 = 10 * 0.0625 above 10.
        Assert.Equal(10.0 + 20.0 / 2 * 0.0625, At(0.5), 6);
    }
}

// The GamePlay scene as its scene file would hold it (camera, hero, background, effects and
// result UI, tutorial, pause panel, level and game managers, each button wired to its handler),
// and the prefabs the scripts load from Resources: the segments of every map, built by one helper
// from a short list of what stands where.
using System.Collections.Generic;
using Spine.Unity;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Builds the GamePlay scene and the prefabs its scripts load from Resources. RegisterPrefabs must
/// run before Build: Hero and Enemy both read the shadow prefab that RegisterPrefabs makes.
/// </summary>
public static class GamePlayScene
{
    /// <summary>
    /// The order of these names is the index order of the background layer arrays built in
    /// Background, where layer i belongs to Levels[i]. Each name also forms part of a Resources
    /// path.
    /// </summary>
    public static readonly string[] Levels = { "Sapa", "Mekong", "HaLong", "HaNoi", "HCM" };
    /// <summary>
    /// This one value sets both the number of segments registered per level and mode and every num_
    /// count given to LevelManager, so the two always agree. Each Content array needs at least this
    /// many entries, or mode.Value[k] throws IndexOutOfRangeException.
    /// </summary>
    public const int SegmentsPerMode = 3;

    /// <summary>
    /// What stands in each gameplay segment, by x: T trash, B a bin, S a bin with swing trash
    /// hanging before it, M a monster walking left, O an obstacle. Index 0 of Easy has no monster
    /// or obstacle, two bins close together and two pieces of trash for the first.
    /// </summary>
    static readonly Dictionary<string, string[]> Content = new Dictionary<string, string[]>
    {
        { "Easy", new[] { "T1 T1.8 B3 T3.6 B6 S11", "T3 S7 M12", "T3 B6 O10" } },
        { "Normal", new[] { "T3 S6 M10 O14", "T2 B5 O9 M13", "S4 T7 B9 M13" } },
        { "Hard", new[] { "T3 B6 M10 O13", "O3 T6 S9 M12", "M4 T7 B9 O12" } },
    };

    /// <summary>
    /// These are filled by RegisterPrefabs. shadow has to be assigned before Enemy runs, because
    /// Enemy copies it into shadowRef.
    /// </summary>
    static GameObject shadow, monster, obstacle, trashSwing;
    /// <summary>
    /// Ground tile prefabs cached by tile width. Start segments use a width of 8 + 1.2 = 9.2,
    /// gameplay segments 17.2 and End segments 25.2, so all levels share three tiles. The same
    /// arithmetic always yields the same float key.
    /// </summary>
    static readonly Dictionary<float, GameObject> tiles = new Dictionary<float, GameObject>();

    /// <summary>
    /// Registers 5 levels × (Start + End + 3 modes × 3 segments) = 55 segment resources. Each path
    /// looks like "SegmentManage/Sapa/Sapa_Easy_0".
    /// </summary>
    public static void RegisterPrefabs()
    {
        // Clearing the cache lets a repeated registration build fresh tile prefabs instead of
        // reusing ones from an earlier run.
        tiles.Clear();
        // The shadow prefab is made first because the monster and obstacle built on the next lines
        // read it.
        shadow = Host.Prefab(Make("shadow", null, typeof(SpriteRenderer)), true);
        monster = Host.Prefab(Enemy("monster", "Enemy", true), true);
        obstacle = Host.Prefab(Enemy("obstacle", "obstacle", false), true);
        trashSwing = Host.Prefab(Trash("trashSwing1", 0.6f), true);
        foreach (string level in Levels)
        {
            string path = "SegmentManage/" + level + "/" + level;
            // Start segments are 8 wide and End segments 24 wide. Neither has content or a gap.
            Host.RegisterResource(path + "_Start", Segment(level + "_Start", 8, 0, ""));
            Host.RegisterResource(path + "_End", Segment(level + "_End", 24, 0, ""));
            foreach (var mode in Content)
            {
                for (int k = 0; k < SegmentsPerMode; k++)
                {
                    // Example: mode "Hard" with k = 1 gives "Sapa_Hard_1", 16 wide, gap 2, content
                    // "O3 T6 S9 M12". Only Hard gets a nonzero gap.
                    Host.RegisterResource(path + "_" + mode.Key + "_" + k, Segment(level + "_" + mode.Key + "_" + k, 16, mode.Key == "Hard" ? 2 : 0, mode.Value[k]));
                }
            }
        }
    }

    /// <summary>
    /// Builds a segment whose root sits at the origin. It has a Start marker at x 0, an End marker
    /// at x width, one shared ground tile, and one child for each content item, placed at that
    /// item's x.
    /// </summary>
    static GameObject Segment(string name, float width, float gap, string content)
    {
        GameObject seg = Make(name, null, typeof(SegmentController));
        Marker("Start", seg.transform, 0).isStart = true;
        ObjectController end = Marker("End", seg.transform, width);
        end.isEnd = true;
        // The gap value is passed through unchanged onto the End marker.
        end.numTypeExp = gap;
        // The tile is 1.2 wider than the segment so that it overhangs both markers by 0.6. For
        // example, with width 16 the tile is 17.2 wide, centred at 8, and spans -0.6 to 16.6.
        Make<GroundController>("Ground", seg.transform).ground = new[] { Tile(width + 1.2f) };
        // RemoveEmptyEntries makes an empty content string produce no items and lets double spaces
        // pass harmlessly.
        foreach (string item in content.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
        {
            // The rest of the item after its letter is the x position. For example, "T1.8" gives
            // 1.8. The invariant culture keeps the dot as the decimal separator whatever the
            // locale. A lone letter leaves an empty string and throws FormatException.
            float x = float.Parse(item.Substring(1), System.Globalization.CultureInfo.InvariantCulture);
            GameObject g;
            if (item[0] == 'T') g = Trash("Trash", 0.2f);
            else if (item[0] == 'B' || item[0] == 'S')
            {
                // B and S both make a bin. S also gives it the swing trash prefab, while B gets an
                // empty array, not null.
                TrashController bin = Make<TrashController>("Bin", null);
                bin.tag = "Recycle";
                Make<SkeletonAnimation>("BinSkeleton", bin.transform);
                bin.trash = item[0] == 'S' ? new[] { trashSwing } : new GameObject[0];
                g = bin.gameObject;
            }
            else
            {
                // Any letter other than T, B or S lands here. M makes walking monsters at speed
                // -1.2, and every other letter, O included, makes a standing obstacle.
                EnemyManager enemies = Make<EnemyManager>(item[0] == 'M' ? "Monsters" : "Obstacles", null);
                enemies.enemy = new[] { (item[0] == 'M' ? monster : obstacle).GetComponent<EnemyController>() };
                enemies.speedMove = item[0] == 'M' ? -1.2f : 0f;
                g = enemies.gameObject;
            }
            // SetParent with worldPositionStays false keeps the local position already set. The
            // next line then replaces only x, keeping each item's own height (0.2 for trash, 0
            // otherwise).
            g.transform.SetParent(seg.transform, false);
            g.transform.localPosition = new Vector3(x, g.transform.localPosition.y, 0);
        }
        return seg;
    }

    static ObjectController Marker(string name, Transform parent, float x)
    {
        ObjectController marker = Make<ObjectController>(name, parent, typeof(SpriteRenderer));
        // Markers sit 0.5 above the ground top at y 0.
        marker.transform.localPosition = new Vector3(x, 0.5f, 0);
        return marker;
    }

    /// <summary>
    /// A ground tile on the ground layer whose top is at y 0, centred under the segment.
    /// </summary>
    static GameObject Tile(float width)
    {
        // Each distinct width is built once. Later calls with the same width get the prefab stored
        // in the cache.
        if (tiles.TryGetValue(width, out GameObject tile)) return tile;
        BoxCollider2D box = Make<BoxCollider2D>("groundTile", null);
        box.tag = "ground";
        box.gameObject.layer = LayerMask.NameToLayer("ground");
        box.size = new Vector2(width, 1);
        // A box 1 tall with offset -0.5 spans y -1 to 0, so the tile's top is at y 0.
        box.offset = new Vector2(0, -0.5f);
        // With the width passed in (segment width + 1.2), this centres the tile at half the
        // segment width.
        box.transform.localPosition = new Vector3(width / 2 - 0.6f, 0, 0);
        tiles[width] = Host.Prefab(box.gameObject, true);
        return box.gameObject;
    }

    static GameObject Trash(string name, float y)
    {
        ThrowSimulation trash = Make<ThrowSimulation>(name, null, typeof(BoxCollider2D), typeof(SpriteRenderer));
        trash.tag = "Item";
        trash.Projectile = trash.transform;
        // Plain trash starts at x 0 and is moved by Segment. The swing trash prefab keeps x -1.5
        // relative to the bin it is attached to.
        trash.transform.localPosition = new Vector3(name == "Trash" ? 0 : -1.5f, y, 0);
        BoxCollider2D box = trash.GetComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(0.5f, 0.5f);
        // An offset of half the 0.5 box height puts the bottom of the trigger at the object's
        // origin.
        box.offset = new Vector2(0, 0.25f);
        return trash.gameObject;
    }

    /// <summary>
    /// A monster or an obstacle: a body with a solid capsule and, for a monster, a box that the
    /// stomp turns off.
    /// </summary>
    static GameObject Enemy(string name, string tag, bool stompBox)
    {
        EnemyController enemy = Make<EnemyController>(name, null, typeof(Rigidbody2D), typeof(CapsuleCollider2D));
        enemy.tag = tag;
        enemy.shadowRef = shadow;
        enemy.shadowScale = 1f;
        CapsuleCollider2D body = enemy.GetComponent<CapsuleCollider2D>();
        body.size = new Vector2(0.8f, 0.8f);
        // This offset puts the bottom of the capsule at the object's origin.
        body.offset = new Vector2(0, 0.4f);
        if (stompBox)
        {
            BoxCollider2D box = enemy.gameObject.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            // The stomp trigger copies the body's exact size and offset, so both colliders cover
            // the same area.
            box.size = body.size;
            box.offset = body.offset;
        }
        Make<SkeletonAnimation>(name + "Skeleton", enemy.transform);
        return enemy.gameObject;
    }

    public static void Build()
    {
        // Services is shared with the Menu scene so that this scene also has its service objects
        // when loaded on its own.
        MenuScene.Services();
        GameObject cam = Make("Main Camera", null, typeof(Camera), typeof(CameraController));
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(3, 0, -10);
        // Serialized sets these private fields by exact name. A name that doesn't match makes
        // GetField return null, and SetValue then throws NullReferenceException.
        Serialized(cam.GetComponent<CameraController>(), "yMin", 0f);
        Serialized(cam.GetComponent<CameraController>(), "yMax", 3f);
        // A Canvas component makes Make give this object a RectTransform. Everything parented
        // under it therefore also gets one.
        Transform ui = Make("Canvas", null, typeof(Canvas)).transform;
        // The tutorial and pause panel are built before GameManager so that their references can
        // be handed to it at the end.
        TutorialController tutorial = Tutorial(ui);
        PausePanelControl pause = Pause(ui);
        Effects(ui);
        UIManager manager = Make<UIManager>("UIManager", ui);
        manager.LoadingScence = Make("GameLoading", ui, typeof(Image), typeof(CanvasGroup));
        manager.LoadingScence.GetComponent<CanvasGroup>().alpha = 0; // the scene holds its own overlay hidden
        Make<SkeletonGraphic>("GameLoadingAnim", manager.LoadingScence.transform);
        // Make<Button> gives this object a Button, an Image and a CanvasGroup, with StartGame as
        // its only listener.
        manager.btStart = Button("StartButton", ui, manager.StartGame);
        Make("PauseButton", ui, typeof(Image), typeof(PauseButtonControl));
        Background();
        LevelManager level = Make<LevelManager>("LevelManager", null);
        // Every level and mode gets SegmentsPerMode, matching the k indices 0 to 2 registered for
        // each one.
        level.num_Sapa_easy = level.num_Sapa_normal = level.num_Sapa_hard = SegmentsPerMode;
        level.num_Mekong_easy = level.num_Mekong_normal = level.num_Mekong_hard = SegmentsPerMode;
        level.num_Halong_easy = level.num_Halong_normal = level.num_Halong_hard = SegmentsPerMode;
        level.num_Hanoi_easy = level.num_Hanoi_normal = level.num_Hanoi_hard = SegmentsPerMode;
        level.num_HCM_easy = level.num_HCM_normal = level.num_HCM_hard = SegmentsPerMode;
        Hero();
        GameManager game = Make<GameManager>("GameManager", null);
        game.autoGenerateLevel = true;
        game.pause_panel_ref = pause;
        game.tutorial_controller = tutorial;
    }

    static void Hero()
    {
        PlayerController hero = Make<PlayerController>("Hero", null, typeof(Rigidbody2D), typeof(CapsuleCollider2D));
        // The capsule's offset of half its 1.2 height puts the hero's feet at the object's origin.
        hero.GetComponent<Rigidbody2D>().gravityScale = 1.5f;
        CapsuleCollider2D body = hero.GetComponent<CapsuleCollider2D>();
        body.size = new Vector2(0.8f, 1.2f);
        body.offset = new Vector2(0, 0.6f);
        Make<SkeletonAnimation>("HeroSkeleton", hero.transform);
        hero.JumpPower = 420f;
        hero.GravityScaleEx = 1.2f;
        hero.RunSpeedScale = 1f;
        hero.shadow = shadow;
        // legSmoke is a looping system. fireSmoke, by contrast, is a wrapper holding a one-shot
        // burst child.
        hero.legSmoke = Host.Prefab(Particles("legSmoke", 0.5f, 0.5f, true)).GetComponent<ParticleSystem>();
        GameObject fire = Make("fireSmoke", null);
        Particles("fireSmokeBurst", 0.3f, 0.5f, false).transform.SetParent(fire.transform, false);
        hero.fireSmoke = Host.Prefab(fire);
    }

    static void Background()
    {
        GeneratorBG bg = Make<GeneratorBG>("Background", null);
        bg.smoothTime = 4f;
        // Makes one prefab for each level, in Levels order, so array index i matches Levels[i].
        // The disabled BoxCollider2D named "size" holds the layer width (12, 16, 20 or 24 from
        // near to far) and takes part in no physics.
        GameObject[] Layer(string name, float width)
        {
            GameObject[] layers = new GameObject[Levels.Length];
            for (int i = 0; i < Levels.Length; i++)
            {
                GameObject layer = Make(Levels[i] + name, null, typeof(SpriteRenderer));
                BoxCollider2D size = Make<BoxCollider2D>("size", layer.transform);
                size.size = new Vector2(width, 1);
                size.enabled = false;
                layers[i] = Host.Prefab(layer);
            }
            return layers;
        }
        bg.availableLayerNear = Layer("Near", 12f);
        bg.availableLayerMiddle = Layer("Middle", 16f);
        bg.availableLayerFar = Layer("Far", 20f);
        bg.availableLayerSoFar = Layer("SoFar", 24f);
        // TheSun stays as a scene object, unlike the leaves and clouds below, which become
        // prefabs.
        bg.TheSun = Particles("TheSun", 2f, 1f, false);
        bg.theLeaf = Host.Prefab(Particles("Leaf", 1f, 4f, true));
        bg.theLeaf2 = Host.Prefab(Particles("Leaf2", 1f, 4f, true));
        GameObject cloud = Make("cloud", null, typeof(SpriteRenderer));
        Particles("cloudParticles", 4f, 6f, true).transform.SetParent(cloud.transform, false);
        bg.theCloud = Host.Prefab(cloud);
        bg.AnimBoat1 = Host.Prefab(Make("boat1", null, typeof(SpriteRenderer)));
        bg.AnimBoat2 = Host.Prefab(Make("boat2", null, typeof(SpriteRenderer)));
    }

    static TutorialController Tutorial(Transform ui)
    {
        TutorialController tutorial = Make<TutorialController>("Tutorial", ui);
        tutorial._fill_dark_image = Make<Image>("TutorialDark", tutorial.transform);
        tutorial._main_panel = Rect(Make("TutorialPanel", tutorial.transform), 0, 0);
        tutorial._panel_1 = Make("Slide1", tutorial._main_panel, typeof(Image));
        tutorial._panel_2 = Make("Slide2", tutorial._main_panel, typeof(Image));
        // Slide 2 sits one screen width to the right of slide 1 inside the shared main panel.
        Rect(tutorial._panel_2, Screen.width, 0);
        Button("RightArrow", tutorial._panel_1.transform, tutorial.OnRightArrowButton_Click);
        Button("LeftArrow", tutorial._panel_2.transform, tutorial.OnLeftArrowButton_Click);
        Button("Exit", tutorial._panel_1.transform, tutorial.OnExitButton_Click);
        // Both slides get their own Exit button wired to the same handler.
        Button("Exit", tutorial._panel_2.transform, tutorial.OnExitButton_Click);
        return tutorial;
    }

    static PausePanelControl Pause(Transform ui)
    {
        PausePanelControl pause = Make<PausePanelControl>("PausePanel", ui);
        pause._fill_dark_image = Make<Image>("PauseDark", pause.transform);
        pause._button_panel_rt = Rect(Make("PauseButtons", pause.transform), 0, -470);
        // A lambda defers reading GameManager.gameManage until the click. A method group would
        // need the instance now, but the GameManager object is only created at the end of Build.
        Button("Resume", pause._button_panel_rt, () => GameManager.gameManage.OnResumeButtonClick());
        Button("Replay", pause._button_panel_rt, () => GameManager.gameManage.OnReplayButtonClick());
        Button("Home", pause._button_panel_rt, () => GameManager.gameManage.OnExitButtonClick());
        return pause;
    }

    static void Effects(Transform ui)
    {
        EffectManager effects = Make<EffectManager>("EffectManager", ui);
        effects.ItemDisplay = Make<Text>("Score", ui);
        effects.live1 = Make("Live1", ui, typeof(Image), typeof(CanvasGroup));
        effects.live2 = Make("Live2", ui, typeof(Image), typeof(CanvasGroup));
        effects.live3 = Make("Live3", ui, typeof(Image), typeof(CanvasGroup));
        effects.effectUI = Make("EffectUI", ui, typeof(CanvasGroup));
        foreach (string banner in new[] { "animStart", "animLose", "animCompleted" })
        {
            // Each banner is tagged with its own name.
            Make<SkeletonGraphic>(banner, effects.effectUI.transform).tag = banner;
        }
        GameObject pop = Make("ScorePlus", null, typeof(CanvasGroup));
        Make<Text>("ScorePlusText", pop.transform);
        effects.scorePlus = Host.Prefab(pop);
        effects.imgShareArray = new[] { Sprite("share0"), Sprite("share1"), Sprite("share2") };

        GameObject result = Make("Result", ui, typeof(CanvasGroup), typeof(Image), typeof(UnityEngine.UI.Button));
        // The whole result panel acts as a button with the same handler as SkipButton, so a tap
        // anywhere on it does what Skip does.
        result.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(effects.OnResultPanelClick);
        effects.resultScence = result;
        foreach (string row in new[] { "RunScore", "TrashScore", "EnemyScore", "BonusScore", "TotalScore", "TotalScoreBest" })
        {
            GameObject g = Make(row, result.transform);
            // Each row is tagged with its own name. BonusScore alone gets a second text for its
            // percentage.
            g.tag = row;
            Make<Text>(row + "Text", g.transform);
            if (row == "BonusScore") Make<Text>("BonusScorePer", g.transform);
        }
        GameObject buttons = Make("ResultBt", result.transform);
        buttons.tag = "ResultBt";
        Button("Replay", buttons.transform, () => GameManager.gameManage.OnReplayButtonClick());
        Button("Home", buttons.transform, () => GameManager.gameManage.OnExitButtonClick());
        Button("SkipButton", result.transform, effects.OnResultPanelClick).tag = "SkipButton";
        ShareScreenShotIntent share = Make<ShareScreenShotIntent>("panelShare", result.transform, typeof(Image));
        share.bgImage = share.GetComponent<Image>();
        share.shareImage = Make<Image>("ImgShare", share.transform);
        share.textImage = Make<Image>("ShareText", share.transform);
        // Button returns the Button component. The Image it fetches lives on the same object,
        // since Button's Make adds one.
        share.buttonShare = Button("ShareButton", share.transform, share.ButtonShare).GetComponent<Image>();
        effects.resultLeaderBoardRankAnim = Make<Animator>("LeaderboardRank", result.transform);
        effects.resultLeaderBoardRankAnim.triggerStates = new[] { "OnActive", "LeaderboardRank_Normal", "OnActiveText", "LeaderboardRank_Text" };
        effects.leaderBoardRankText = Make<Text>("RankText", effects.resultLeaderBoardRankAnim.transform);

        ParticleFinishController fireworks = Make<ParticleFinishController>("Fireworks", ui);
        fireworks._particle_rain = Make<ParticleSystem>("FireworkRain", fireworks.transform);
        fireworks._particle_1 = Make<ParticleSystem>("Firework1", fireworks.transform);
        fireworks._particle_2 = Make<ParticleSystem>("Firework2", fireworks.transform);
        fireworks._particle_3 = Make<ParticleSystem>("Firework3", fireworks.transform);
        fireworks._particle_rain.looping = true;
        // These casts hold because the fireworks are parented under the canvas, and Make gives a
        // RectTransform to every child whose parent has one.
        fireworks._particle_rt_1 = (RectTransform)fireworks._particle_1.transform;
        fireworks._particle_rt_2 = (RectTransform)fireworks._particle_2.transform;
        fireworks._particle_rt_3 = (RectTransform)fireworks._particle_3.transform;
        effects.fireWorkParticle = fireworks;
    }
}

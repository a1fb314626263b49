// The Menu scene as its scene file would hold it: the objects that live across scenes, the map
// carousel, settings, credits, the leaderboard panel, the intro comic and the cheat panel, with
// each button wired to the handler the scene lists for it.
using System.Collections.Generic;
using Pine.Unity;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Builds the Menu scene. Persistent objects and services come first. Then the intro is built
/// before the map carousel, which needs a reference to it, followed by the settings, credits and
/// leaderboard panels and the cheat panel.
/// </summary>
public static class MenuScene
{
    /// <summary>
    /// The mode index m is what the handlers receive. In the carousel it is also the second digit
    /// of the id, so map 2 with mode 1 gives "21".
    /// </summary>
    static readonly string[] Modes = { "Normal", "Hard", "Superb" };
    /// <summary>
    /// Each name becomes a silent 90-second clip, 90 × 44100 = 3,969,000 mono samples. Positions in
    /// these two arrays become positions in SoundManager's clip arrays.
    /// </summary>
    static readonly string[] Music = { "bgm_ingame", "bgm_halong", "bgm_hanoi", "bgm_hcm", "bgm_sapa", "bgm_mekong", "bgm_win", "bgm_lose", "bgm_menu" };
    static readonly string[] Sounds =
    {
        "sfx_jump", "sfx_hit_monster", "sfx_kill_monster", "sfx_button", "sfx_level_complete",
        "sfx_score_x1", "sfx_score_x2", "sfx_score_x3", "sfx_score_x4", "sfx_score_x5", "sfx_score_x6", "sfx_score_x7", "sfx_score_x8",
        "sfx_score_x9", "sfx_score_x10", "sfx_score_x11", "sfx_score_x12", "sfx_score_x13", "sfx_score_x14", "sfx_score_x15",
        "sfx_share", "sfx_game_over1", "sfx_game_over2", "sfx_game_over3", "sfx_game_over4", "sfx_throwing_trash", "sfx_counting_score"
    };

    /// <summary>
    /// Map i sits at x i × 600. The scroll content is Screen.width + 4 × 600 wide, so with a
    /// 1920-wide screen it is 4320, leaving room for the fifth map at 2400.
    /// </summary>
    public const float MapSpacing = 600f;

    public static void Build()
    {
        Persistent();
        Services();
        Transform ui = Make("Canvas", null, typeof(Canvas)).transform;
        IntroStoryController intro = Intro(ui);
        Carousel(ui, intro);
        Settings(ui);
        Credits(ui);
        Leaderboard(ui);
        // The cheat panel's buttons get behaviour from their own components, not from onClick
        // listeners.
        GameObject cheat = Make("CheatPanel", ui, typeof(Image), typeof(CheatPanelControl));
        Make<Text>("LevelText", cheat.transform).tag = "LevelText";
        Make("Left", cheat.transform, typeof(Image), typeof(LeftButtonClick));
        Make("Right", cheat.transform, typeof(Image), typeof(RightButtonClick));
        Make("CheatButton", ui, typeof(Image), typeof(ButtonCheatClick));
    }

    /// <summary>
    /// The objects that keep themselves across scenes; a second copy, made when the Menu loads
    /// again, destroys itself.
    /// </summary>
    static void Persistent()
    {
        Make<EX_Function>("EX_Function", null);
        SoundManager sound = Make<SoundManager>("SoundManager", null);
        sound.MusicChanel = Make<AudioSource>("MusicChanel", sound.transform);
        // Four channels for sound effects; music has its own separate source.
        sound.SoundsChanel = new AudioSource[4];
        for (int i = 0; i < sound.SoundsChanel.Length; i++) sound.SoundsChanel[i] = Make<AudioSource>("SoundChanel" + i, sound.transform);
        sound.MusicBackgroudArray = System.Array.ConvertAll(Music, n => Clip(n, 90f));
        sound.SoundArray = System.Array.ConvertAll(Sounds, n => Clip(n, 0.5f));
        Make<SaveDataController>("SaveDataController", null);
        // A Canvas on this root object makes it, and so everything under it, use RectTransforms.
        LoadingCotroller loading = Make<LoadingCotroller>("LoadingCotroller", null, typeof(Canvas));
        loading.LoadingScence = Make("LoadingScence", loading.transform, typeof(Image), typeof(CanvasGroup));
        Make<SkeletonGraphic>("LoadingAnim", loading.LoadingScence.transform);
        loading.loading_image = Make<Image>("LoadingImage", loading.LoadingScence.transform);
        loading.slogan_text = Make<Text>("Slogan", loading.LoadingScence.transform);
    }

    public static void Services()
    {
        // GamePlayScene.Build also calls this, so each scene builds its own Services object.
        Make("Services", null, typeof(GoogleService), typeof(FirebaseManager));
    }

    static IntroStoryController Intro(Transform ui)
    {
        IntroStoryController intro = Make<IntroStoryController>("IntroStory", ui, typeof(Image));
        // The comic covers the whole screen, but its root image does not take raycasts.
        Rect(intro.gameObject, 0, 0, Screen.width, Screen.height);
        intro.GetComponent<Image>().raycastTarget = false;
        intro._list_pages = new List<IntroStoryPageController>();
        for (int p = 0; p < 2; p++)
        {
            IntroStoryPageController page = Make<IntroStoryPageController>("Page" + p, intro.transform, typeof(Image));
            page.GetComponent<Image>().color = Color.clear;
            page._list_blocks = new List<RectTransform>();
            for (int b = 0; b < 3; b++)
            {
                Image block = Make<Image>("Block" + b, page.transform);
                block.color = new Color(1, 1, 1, 0);
                page._list_blocks.Add((RectTransform)block.transform);
            }
            // Both pages start hidden and fully transparent. Each has three blocks at alpha 0.
            page.gameObject.SetActive(false);
            intro._list_pages.Add(page);
        }
        return intro;
    }

    static void Carousel(Transform ui, IntroStoryController intro)
    {
        MenuScrollController menu = Make<MenuScrollController>("MenuScroll", ui);
        // DragEvents passes the scroll view's begin and end of drag on to the menu's StartDrag and
        // EndDrag. The view only scrolls horizontally.
        ScrollRect scroll = Make<ScrollRect>("MapScroll", ui, typeof(Image), typeof(DragEvents));
        scroll.vertical = false;
        Rect(scroll.gameObject, 0, 0, Screen.width, Screen.height);
        scroll.content = Rect(Make("Content", scroll.transform), 0, 0, Screen.width + 4 * MapSpacing, Screen.height);
        scroll.GetComponent<DragEvents>().onBeginDrag.AddListener(menu.StartDrag);
        scroll.GetComponent<DragEvents>().onEndDrag.AddListener(menu.EndDrag);
        menu.map = new GameObject[5];
        for (int i = 0; i < menu.map.Length; i++)
        {
            GameObject map = Make("Map" + i, scroll.content);
            Rect(map, i * MapSpacing, 0, 500, 600);
            foreach (string part in new[] { "Panel", "ImageBGEasy", "ImageBGMed", "ImageBGHard", "ImageMask" })
            {
                Make<Image>(part, map.transform).color = part.StartsWith("ImageBG") ? new Color(1, 1, 1, 0) : Color.white;
            }
            Button("Play", map.transform, menu.StartGame);
            for (int m = 0; m < Modes.Length; m++)
            {
                // A new id string is made in each iteration, so each lambda keeps its own map and
                // mode pair.
                string id = i.ToString() + m;
                Button(Modes[m], map.transform, () => menu.TouchDown(id));
                // The active and inactive versions of a mode button call the same handler with the
                // same id.
                Button(Modes[m] + "NoneActive", map.transform, () => menu.TouchDown(id));
            }
            // A separate copy of i is needed because every lambda shares the for loop's variable.
            // Without it, every Rank button would pass 5, the value i has after the loop.
            int mapIndex = i;
            Button("Rank", map.transform, () => LeaderBoardController.instance.LeaderBoardInit(mapIndex));
            menu.map[i] = map;
        }
        menu.panel = (RectTransform)scroll.content;
        // "Center" is an empty marker at the scroll view's origin.
        menu.posCompare = Rect(Make("Center", scroll.transform), 0, 0);
        menu.speedScroll = 10f;
        menu.menuScroll = scroll;
        menu.TheSun = StandIn.Host.Prefab(Particles("TheSun", 2f, 1f, false));
        menu.theLeaf = StandIn.Host.Prefab(Particles("Leaf", 1f, 4f, true));
        menu.theLeaf2 = StandIn.Host.Prefab(Particles("Leaf2", 1f, 4f, true));
        menu.intro_story_controller = intro;
    }

    static void Settings(Transform ui)
    {
        SettingController setting = Make<SettingController>("SettingController", ui);
        setting.SettingScence = Make("Setting", ui, typeof(Canvas), typeof(CanvasGroup), typeof(CanvasScaler));
        setting.parentPanel = Rect(Make("SettingPanel", setting.SettingScence.transform, typeof(Image)), 0, 0);
        Transform panel = setting.parentPanel;
        setting.CheckSound = Make<Image>("CheckSound", panel);
        setting.CheckMusic = Make<Image>("CheckMusic", panel);
        setting.CheckNotify = Make<Image>("CheckNotify", panel);
        Button("Sound", panel, setting.SoundUpdateTouch);
        Button("Music", panel, setting.MusicUpdateTouch);
        Button("Notify", panel, setting.NotifyUpdateTouch);
        Button("Facebook", panel, setting.FBUpdateTouch);
        Button("Club", panel, setting.TWUpdateTouch);
        Button("Contact", panel, setting.ContactUpdateTouch);
        Button("Close", panel, setting.SettingClose);
        // This opens the panel and sits on the main canvas. The other buttons live inside the
        // panel.
        Button("SettingButton", ui, setting.SettingInit);
    }

    static void Credits(Transform ui)
    {
        CreditController credit = Make<CreditController>("CreditController", ui);
        credit.SettingScence = Make("Credit", ui, typeof(Canvas), typeof(CanvasGroup), typeof(CanvasScaler));
        credit.parentPanel = Rect(Make("CreditPanel", credit.SettingScence.transform, typeof(Image)), 0, 0);
        // Vertical scrolling only. The credit text's own RectTransform is the scroll content.
        credit.contentScrollRect = Make<ScrollRect>("CreditScroll", credit.parentPanel);
        credit.contentScrollRect.horizontal = false;
        credit.contentScrollRect.content = (RectTransform)Make<Text>("CreditText", credit.contentScrollRect.transform).transform;
        credit.contentScrollBar = Make<Scrollbar>("CreditScrollbar", credit.parentPanel);
        credit.contentScrollBar.size = 0.3f;
        Button("CreditClose", credit.parentPanel, credit.CreditClose);
        Button("CreditButton", ui, credit.CreditInit);
    }

    static void Leaderboard(Transform ui)
    {
        LeaderBoardController board = Make<LeaderBoardController>("LeaderBoardController", ui);
        board.LeaderboardScence = Make("Leaderboard", ui, typeof(Canvas), typeof(CanvasGroup));
        board.parentPanel = Rect(Make("LeaderboardPanel", board.LeaderboardScence.transform, typeof(Image)), 0, 0);
        Transform panel = board.parentPanel;
        board.MapCurrent = new GameObject[5];
        for (int i = 0; i < board.MapCurrent.Length; i++) board.MapCurrent[i] = Make("LbMap" + i, panel, typeof(Image));
        for (int m = 0; m < Modes.Length; m++)
        {
            // The copy of m gives each pair of mode buttons its own index; the loop variable
            // itself is shared by all lambdas.
            int mode = m;
            Button(Modes[m], panel, () => board.ModeUpdateTouch(mode));
            Button(Modes[m] + "NoneActive", panel, () => board.ModeUpdateTouch(mode));
        }
        ScrollRect rows = Make<ScrollRect>("LbScroll", panel);
        rows.content = Rect(Make("Content", rows.transform), 0, 0);
        board.panelScroll = Rect(Make("MyRow", panel), 0, -300);
        board.loadingWaiting = Rect(Make("Waiting", panel, typeof(Image), typeof(CanvasGroup)), 0, 0);
        Make<SkeletonGraphic>("WaitingAnim", board.loadingWaiting);
        Button("LbClose", panel, board.LeaderBoardClose);
        // Both rows are prefabs, not scene objects.
        board.userInfo = Row("UserInfo");
        board.myInfo = Row("MyInfo");
    }

    static GameObject Row(string name)
    {
        // An Image forces a RectTransform even with no parent, so the row and its texts are UI
        // objects.
        GameObject row = Make(name, null, typeof(Image));
        foreach (string field in new[] { "Rank", "Name", "Score" }) Make<Text>(field, row.transform);
        return StandIn.Host.Prefab(row);
    }
}

// Registers the two scenes' builders and the assets the scripts load from Resources.
using StandIn;
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        Host.RegisterScene(GameDefineConst.GAME_SCENCE_MENU, MenuScene.Build);
        Host.RegisterScene(GameDefineConst.GAME_SCENCE_GAMEPLAY, GamePlayScene.Build);
        for (int i = 1; i < 20; i++) Host.RegisterResource("LoadingImages/" + i, Build.Sprite("loading" + i));
        GamePlayScene.RegisterPrefabs();
    }

    /// <summary>
    /// A fresh engine with both scenes registered and the Menu loaded, as the player starts.
    /// </summary>
    public static void Start()
    {
        Host.Reset();
        Register();
        Host.LoadScene(GameDefineConst.GAME_SCENCE_MENU);
    }
}

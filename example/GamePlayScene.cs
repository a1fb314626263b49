// The GamePlay scene as its scene file would hold it, and the segment prefabs the level is built
// from.
public static class GamePlayScene
{
    public static void Build()
    {
        MenuScene.Services();
    }

    public static void RegisterPrefabs()
    {
    }
}

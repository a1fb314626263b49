/*
 * Runs the in-game loop from one object: GameManagerInit sets level, mode, music and saved high
 * score, then initialises the player, camera, background and effects. Update then drives the
 * player, background and effects, while FixedUpdate moves the camera. Each subsystem is reached
 * through its static instance, so those objects must have run Awake before Start. Pausing sets
 * _is_pause_game, which stops both loops; the button handlers play the button sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {

    public static GameManager gameManage;
    public bool autoGenerateLevel;
    [HideInInspector]public int gameMode;
    [HideInInspector]public int gameLevel;
    public int gameLevelDebug;
    [HideInInspector] public int newHighScore;
    [HideInInspector] public bool gameIsOver;
    [HideInInspector] public bool isNewHighScore;
    [HideInInspector] public bool isStart;

    public PausePanelControl pause_panel_ref;
    public TutorialController tutorial_controller;

    public bool _is_pause_game;

    void Awake () 
	{
		gameManage = this;
        _is_pause_game = false;
    }

    void Start () 
	{

        // vSyncCount is set to 0 first because Unity ignores targetFrameRate while vsync is
        // active.
        if (Application.targetFrameRate != 60)
        {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 60;
        }

        // Design data is loaded only once; later entries into this scene reuse what GameDesign
        // already holds.
        if (!GameDesign.Instance._hasLoadAll)
        {
            GameDesign.Instance.SetPathLoad("Design/");
            GameDesign.Instance.LoadAllData();
        }

        GameManagerInit();
	}
	
	void Update () 
	{
        // While paused nothing below runs, including the F5/F6 time scale keys.
        if(_is_pause_game) { return; }

        PlayerController.player.CharacterUpdate();
        GeneratorBG.bgGenerate.BGGenerateUpdate();
        EffectManager.effectManage.EffectManagerUpdate();
        // F5 slows the whole game to a tenth of normal speed and F6 restores it.
        if (Input.GetKeyDown("f5"))
        {
            Time.timeScale = 0.1f;
        }
        else if (Input.GetKeyDown("f6"))
        {
            Time.timeScale = 1.0f;
        }
    }

    private void LateUpdate()
    {
    }

    private void FixedUpdate()
    {
        if(_is_pause_game) { return; }
        
        // The camera is moved at the physics step rate here, not in Update with the player.
        CameraController.camControl.CameraUpdate();
        CameraController.camControl.CameraFixedUpdate();
    }

    public void GameManagerInit()
    {
        isStart = false;
        gameLevel = 0;
        gameMode = 0;
        isNewHighScore = false;
        newHighScore = 0;
        // With auto generation, level and mode come from EX_Function when that object exists;
        // otherwise the level is gameLevelDebug and the mode stays 0.
        if (autoGenerateLevel)
        {
            if (EX_Function.instance != null)
            {
                gameLevel = EX_Function.instance.gameLevel;
                gameMode = EX_Function.instance.gameMode;
                EX_Function.instance.gameOver = false;
            }
            else
            {
                gameLevel = gameLevelDebug;
            }
            LevelManager.lvManager.LevelManagerLoad(gameLevel, gameMode);
        }

        // Each listed level gets its own looping music at volume 0.5; any other level value starts
        // no music.
        if (gameLevel == GameDefineConst.GAME_LEVEL_SAPA)
        {
            SoundManager.soundManager.MusicPlay(GameDefineConst.BGM_INGAME_SAPA, 0.5f, true, 2.5f);
        }
        else if (gameLevel == GameDefineConst.GAME_LEVEL_MEKONG)
        {
            SoundManager.soundManager.MusicPlay(GameDefineConst.BGM_INGAME_MEKONG, 0.5f, true, 2.5f);
        }
        else if (gameLevel == GameDefineConst.GAME_LEVEL_HALONG)
        {
            SoundManager.soundManager.MusicPlay(GameDefineConst.BGM_INGAME_HALONG, 0.5f, true, 2.5f);
        }
        else if (gameLevel == GameDefineConst.GAME_LEVEL_HANOI)
        {
            SoundManager.soundManager.MusicPlay(GameDefineConst.BGM_INGAME_HANOI, 0.5f, true, 2.5f);
        }
        else if (gameLevel == GameDefineConst.GAME_LEVEL_HCM)
        {
            SoundManager.soundManager.MusicPlay(GameDefineConst.BGM_INGAME_HCM, 0.5f, true, 2.5f);
        }
        
        if (SaveDataController.instance != null)
        {
            // Saved scores are stored three per level, one per mode, so level 2 in mode 1 reads
            // entry 2 * 3 + 1 = 7.
            int mapId = gameLevel * 3 + gameMode;
            newHighScore = SaveDataController.instance.saveDetail.scoreLevelVer1[mapId];
        }
        gameIsOver = false;

        // These inits read gameLevel, so they must come after it is set above; GeneratorBG, for
        // one, picks its layer prefabs and effects from it.
        PlayerController.player.CharacterInit();
        CameraController.camControl.CameraInit();
        GeneratorBG.bgGenerate.BGGenerateInit();
        EffectManager.effectManage.EffectManagerInit();
        // Without EX_Function the game starts at once; otherwise starting waits for a later
        // GameStartUpdate call.
        if (EX_Function.instance == null)
        {
            GameStartUpdate();
        }

    }

    public void GameStartUpdate()
    {
        isStart = true;
        EffectManager.effectManage.SetAnimCurrentPlay();
    }


    public void OnPauseButtonClick()
    {
        // Pausing takes effect only if the player accepts it; otherwise the panel stays hidden and
        // no sound plays.
        if (PlayerController.player.SetPauseGame(true))
        {
            _is_pause_game = true;
            pause_panel_ref.SetActive();
            SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7f);
        }
    }

    public void OnResumeButtonClick()
    {
        // This method only hides the panel and plays the sound; _is_pause_game is not changed
        // here.
        pause_panel_ref.SetDeactive();
        SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7f);
    }

    public void OnReplayButtonClick()
    {
        UIManager.uiManager.LoadingToGame();

        SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7f);
    }

    public void OnExitButtonClick()
    {
        UIManager.uiManager.LoadingToHome();

        SoundManager.soundManager.PlaySound(GameDefineConst.SFX_BUTTON, 0.7f);
    }
}

/*
 * Keeps player progress as JSON in Save.dat under Application.persistentDataPath. DataLoad reads
 * the file into saveDetail, or writes defaults when the file is missing or cannot be parsed.
 * DataSave writes saveDetail back. A loaded save whose version is lower than GAME_VERSION_CURRENT
 * has its version raised and is saved again. Awake must run first, because it creates saveDetail
 * and sets SavePath.
 */
using System;
using System.IO;

using UnityEngine;

/// <summary>
/// Save Data Controller
/// </summary>
public class SaveDataController : PineGameObject
{
    public enum SynResult
    {
        None,
        NotSupport,
        Error,
        ServerIsNew,
        LocalIsNew,
        NotDataInServer,
        HasDataInServer,
    }

    /// <summary>
    /// Written with JsonUtility, so only its public serializable fields are stored. scoreLevelVer1
    /// holds one score per level, indexed 0 to 14.
    /// </summary>
    [Serializable]
    public class SaveDetail
    {
        public int version;

        public int levelUnlockCur; // tồn tại số level unk lock cực đại
        public bool _has_show_intro_story; // da show store tu level 0->1 chua
        public int[] scoreLevelVer1 = new int[NUM_LEVEL_IN_VERSION_01];  // luu diem tung level
    }

    public static readonly int NUM_LEVEL_IN_VERSION_01 = 15;
    public static readonly int GAME_VERSION_01 = 0;
    public static readonly int GAME_VERSION_CURRENT = GAME_VERSION_01;

    public static SaveDataController instance;

    public SaveDetail saveDetail;

    public string SavePath = string.Empty;

    /// <summary>
    /// Set to GAME_VERSION_CURRENT before defaults are written or a file is loaded.
    /// SynsNewVersionCode compares the saved version against it.
    /// </summary>
    private int Current_Version_Code;

    protected override void Awake()
    {
        this.CreateSingleton(ref instance, true, true);

        saveDetail = new SaveDetail();

        SavePath = Application.persistentDataPath + "/Save.dat";
    }

    private void DataDefault()
    {
        Current_Version_Code = GAME_VERSION_CURRENT;

        saveDetail.version = Current_Version_Code;
        saveDetail.levelUnlockCur = 1;  // default level  him la 1

        saveDetail._has_show_intro_story = false;

        for (int i = 0; i < NUM_LEVEL_IN_VERSION_01; i++)
        {
            saveDetail.scoreLevelVer1[i] = 0;
        }
    }

    public void DataSave()
    {
        string json = JsonUtility.ToJson(saveDetail, false);
        File.WriteAllText(SavePath, json);
    }

    public bool DataLoad()
    {
        bool isDataDirty = false;
        if (File.Exists(SavePath))
        {
            Current_Version_Code = GAME_VERSION_CURRENT;

            SaveDetail loaded = null;
            try
            {
                // Malformed JSON throws ArgumentException here, and that case falls through to
                // defaults, which overwrite the file.
                loaded = JsonUtility.FromJson<SaveDetail>(File.ReadAllText(SavePath));
            }
            catch (ArgumentException)
            {
                loaded = null;
            }

            if (loaded != null)
            {
                saveDetail = loaded;
                SynDataSaveFromDesign();
            }
            else
            {
                // DataDefault fills scoreLevelVer1 in place, so a new SaveDetail supplies a
                // full-length array first.
                saveDetail = new SaveDetail();
                DataDefault();
                DataSave();
            }
        }
        else
        {
            DataDefault();
            DataSave();
        }

        return isDataDirty;
    }

    private void SynDataSaveFromDesign()
    {
        var isDataDirty = false;

        if (SynsNewVersionCode())
        {
            isDataDirty = true;
        }

        if (isDataDirty)
        {
            DataSave();
        }
    }

    private bool SynsNewVersionCode()
    {
        var isDataDirty = false;

        if (saveDetail.version < Current_Version_Code)
        {
            // Visits each version from the saved one up to the current one. Version 0 has no
            // migration step.
            for (var ver = saveDetail.version; ver <= Current_Version_Code; ver++)
            {
                switch (ver)
                {
                    case 0:
                        break;
                }
            }
            saveDetail.version = Current_Version_Code; //push update to last version of save file
            isDataDirty = true;
        }
        return isDataDirty;
    }
}

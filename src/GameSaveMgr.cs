/*
 * Persists game-wide flags and hands each module its saved string, on top of SaveMgr's key-value
 * store. LoadSave reads the store at start and wipes it whenever the stored version differs from
 * ACCEPT_VERSION; after that, modules fetch their strings through the Get...Save methods. Save
 * only raises a flag. LateUpdate turns any number of requests made in one frame into a single
 * InternalSave, which gathers every module's string through ProfileMgr, writes the flags and
 * commits with SaveGame.
 */
using UnityEngine;

public class GameSaveMgr : Singleton<GameSaveMgr>
{
    /// <summary>
    /// Set by Save and cleared in LateUpdate after the write, so several save requests within one
    /// frame cost one write.
    /// </summary>
    private bool needSaveAtEndOfFrame;

    public bool AlreadyRateGame;
    public bool AlreadyShowRateGameToday;
    public int LastModeIndex;
    public bool HasShownConsentPopup;

    private int stepsCompletedTutorial;

    private int saveVersion = -1;
    /// <summary>
    /// Any stored SaveVersion other than this, older or newer, makes LoadSave clear the whole save.
    /// </summary>
    private readonly int ACCEPT_VERSION = 12;

    private bool enableRateGame = true;
    private bool firstRateGame = true;
    public bool EnableRateGame { get { return enableRateGame; } set { enableRateGame = value; } }
    public bool FirstRateGame { get { return firstRateGame; } set { firstRateGame = value; } }
    public int StepsCompletedTutorial {
        get { return stepsCompletedTutorial; }
        set { stepsCompletedTutorial = value; } }
    public string GetTimeSaveString()
    {
        return SaveMgr.Instance.GetString("Time");
    }

    public string GetHourlyRewardSaveString()
    {
        return SaveMgr.Instance.GetString("HourlyReward");
    }

    public string GetDailyRewardSave()
    {
        return SaveMgr.Instance.GetString("DailyReward");
    }

    public string GetIdleRewardSave()
    {
        return SaveMgr.Instance.GetString("IdleReward");
    }

    public string GetInventorySave()
    {
        return SaveMgr.Instance.GetString("Inventory");
    }

    public string GetScoreSave()
    {
        return SaveMgr.Instance.GetString("Score");
    }

    public string GetRunRecordSave()
    {
        return SaveMgr.Instance.GetString("RunRecord");
    }

    public string GetAchievementSave()
    {
        return SaveMgr.Instance.GetString("Achievement");
    }

    public string GetGachaSave()
    {
        return SaveMgr.Instance.GetString("Gacha");
    }

    /// <summary>
    /// A stored -1 is treated as unset and mapped to mode 0; every other value, including other
    /// negatives, is returned as it is.
    /// </summary>
    public int GetLastModeIndex()
    {
        int index = SaveMgr.Instance.GetInt("LastModeIndex");
        if (index == -1)
        {
            index = 0;
        }
        return index;
    }

    public void LoadSave()
    {
        SaveMgr.Instance.LoadGame();

        saveVersion = SaveMgr.Instance.GetInt("SaveVersion");
        // On a mismatch the file is cleared and stamped with ACCEPT_VERSION, then LoadSave calls
        // itself so the field reads below run against the fresh store.
        if (saveVersion != ACCEPT_VERSION)
        {
            SaveMgr.Instance.ClearSaveFile();
            SaveMgr.Instance.SaveInt("SaveVersion", ACCEPT_VERSION);
            SaveMgr.Instance.SaveGame();

            LoadSave();
        }
        else
        {
            int localStepsCompletedTutorial = SaveMgr.Instance.GetInt("StepsCompletedTutorial");
            stepsCompletedTutorial = localStepsCompletedTutorial == -1 ? 0 : localStepsCompletedTutorial;

            // These two flags use the inverted encoding that InternalSave writes: -1 means true,
            // so a stored 1 reads as false.
            enableRateGame = SaveMgr.Instance.GetInt("EnableRateGame") == -1;
            firstRateGame = SaveMgr.Instance.GetInt("FirstRateGame") == -1;

            // These flags count as true only when the stored value is exactly 1; -1 or any other
            // value reads as false.
            AlreadyRateGame = SaveMgr.Instance.GetInt("AlreadyRateGame") == 1;
            AlreadyShowRateGameToday = SaveMgr.Instance.GetInt("AlreadyShowRateGameToday") == 1;
            HasShownConsentPopup = SaveMgr.Instance.GetInt("HasShownConsentPopup") == 1;
            LastModeIndex = SaveMgr.Instance.GetInt("LastModeIndex");
            if (LastModeIndex == -1)
            {
                LastModeIndex = 0;
            }
        }
    }

    public void Save()
    {
        needSaveAtEndOfFrame = true;
    }

    private void InternalSave()
    {
        // Every value is written into SaveMgr first and SaveGame comes last, so a single commit
        // carries all of them.
        SaveMgr.Instance.SaveInt("SaveVersion", ACCEPT_VERSION);
        SaveMgr.Instance.SaveString("RunRecord", RunRecord.Instance.GetSaveString());
        SaveMgr.Instance.SaveString("Gacha", GachaShopMgr.Instance.GetSaveString());

        ProfileMgr.Instance.Save();

        SaveMgr.Instance.SaveInt("StepsCompletedTutorial", stepsCompletedTutorial);
        SaveMgr.Instance.SaveInt("EnableRateGame", enableRateGame ? -1 : 1);
        SaveMgr.Instance.SaveInt("FirstRateGame", firstRateGame ? -1 : 1);

        SaveMgr.Instance.SaveInt("AlreadyRateGame", AlreadyRateGame ? 1 : -1);
        SaveMgr.Instance.SaveInt("AlreadyShowRateGameToday", AlreadyShowRateGameToday ? 1 : -1);
        SaveMgr.Instance.SaveInt("LastModeIndex", LastModeIndex);
        SaveMgr.Instance.SaveInt("HasShownConsentPopup", HasShownConsentPopup ? 1 : -1);
        SaveMgr.Instance.SaveGame();
    }

    public void LateUpdate()
    {
        if (needSaveAtEndOfFrame)
        {
            InternalSave();
            needSaveAtEndOfFrame = false;
        }
    }
}

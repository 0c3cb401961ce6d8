/*
 * Tracks achievement progress against run records and remembers which achievements have been
 * reported to the game service. AchievementMgr builds one AchievementRow per entry of the
 * "Achievements" config array, and ResetData then lays the saved comma-separated flags over those
 * rows by position. Each Update pass asks every row to compare its Target with the RunRecord value
 * for its Type. A newly met target sends a report to the game service and marks the manager dirty,
 * so that FlushToSave writes the save. GetSaveString builds the same positional flag list that
 * ResetData reads back, so the config order has to stay the same between saves.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AchievementRow
{
    /// <summary>
    /// Update requires Target &gt; -1, so a Target of -1 never completes, while a Target of 0
    /// completes as soon as the row is checked.
    /// </summary>
    private int Target;
    private int Reward;
    private bool isCompleted = false;

    public string Id;
    public RecordElement Type;
    public string Title;
    public string Description;
    public string IconString;
    public string IdGameCenter;
    public string IdGooglePlay;
    public string RewardString;

    /// <summary>
    /// Set to true only by the service callback or restored from the save; once true, Update stops
    /// evaluating the row.
    /// </summary>
    public bool IsSyncedServer;
    public AchievementRow(string id, RecordElement type, string _IdGameCenter, string _IdGooglePlay, string iconString, string title, string description, int target, int reward)
    {
        Id = id;
        Type = type;
        IdGameCenter = _IdGameCenter;
        IdGooglePlay = _IdGooglePlay;
        IconString = iconString;
        Title = title;
        Description = description;
        Reward = reward;
        Target = target;
    }

    public bool IsCompleted
    {
        get
        {
            return isCompleted;
        }
    }

    /// <summary>
    /// Only the Google Play id is sent. If it is empty, nothing is sent and the row stays unsynced.
    /// The flag is set only when the service invokes the completion callback, so a failed report
    /// can be retried.
    /// </summary>
    public void NotifyToServer()
    {
        if (!IsSyncedServer)
        {
            string id = string.Empty;
            id = IdGooglePlay;
            if (!string.IsNullOrEmpty(id))
            {
                Singleton<GameServiceMgr>.Instance.CompleteAchievement(id,
                () =>
                {
                    IsSyncedServer = true;
                });
            }
        }
    }
    /// <summary>
    /// Returns true only on the call where the record first reaches Target. For example, with
    /// Target 10 and a record of 12, the row completes, reports and returns true; after that,
    /// isCompleted makes every later call return false.
    /// </summary>
    public bool Update()
    {
        if (isCompleted || IsSyncedServer)
        {
            return false;
        }
        int newTargetScore = Singleton<RunRecord>.Instance.Get(Type);

        //target [-1, greater than 0]
        if (Target > -1 && newTargetScore >= Target)
        {
            isCompleted = true;
            NotifyToServer();
            return true;
        }

        isCompleted = false;
        return false;
    }

    
}

public class AchievementMgr : Singleton<AchievementMgr>
{
    private List<AchievementRow> AchievementDB;

    private bool shouldFlushToSave;

    public AchievementMgr()
    {
        AchievementDB = new List<AchievementRow>();
        shouldFlushToSave = false;
    }
    
    public List<AchievementRow> AchievementData
    {
        get 
        {
            return AchievementDB;
        }
    }

    /// <summary>
    /// Rebuilds the rows from config and then restores each row's synced flag from the save entry
    /// at the same index.
    /// </summary>
    public void ResetData()
    {
        int oldCount = AchievementDB.Count;
        AchievementDB.Clear();
        LoadAchievementData(AchievementDB);

        string buffer = Singleton<GameSaveMgr>.Instance.GetAchievementSave();
        if (!string.IsNullOrEmpty(buffer))
        {
            string [] splittedBuffer = buffer.Split(new char[] {','});
            // Min guards against a length mismatch: a save with 5 flags and 7 rows leaves rows 5
            // and 6 unsynced, and extra saved flags are ignored.
            int min = Mathf.Min(splittedBuffer.Length, AchievementDB.Count);
            for (int idx = 0; idx < min; ++idx )
            {
                // bool.Parse accepts "True" or "False" in any case and throws on other text.
                bool parsed = bool.Parse(splittedBuffer[idx]);
                AchievementDB[idx].IsSyncedServer = parsed;
            }
        }
        // The loaded state now matches the save, so there is nothing to flush.
        shouldFlushToSave = false;
    }

    /// <summary>
    /// Appends to the list passed in. int.Parse and Enum.Parse throw on a bad Target, Points or
    /// TYPE value, which stops the loop with the earlier rows already added; TYPE must match a
    /// RecordElement name with the same casing.
    /// </summary>
    public void LoadAchievementData(List<AchievementRow> data)
    {
        SimpleJSON.JSONArray achievementGameDB = GameDB.Instance.OFFCFG_HEAD["Achievements"].AsArray;
        for (int idx = 0; idx < achievementGameDB.Count; ++idx)
        {
            SimpleJSON.JSONNode node = achievementGameDB[idx].AsObject;

            string id = node["ID"].Value;
            string type = node["TYPE"].Value;
            string id_gamecenter = (node["ID_GAMECENTER"]);
            string id_google = (node["ID_GOOGLE"]);

            string img = node["Icon"].Value;
            string title = node["Title"].Value;
            string description = node["Description"].Value;
            int target = int.Parse(node["Target"].Value);
            int reward = int.Parse(node["Points"].Value);
            RecordElement recordType = (RecordElement)System.Enum.Parse(typeof(RecordElement), type);

            AchievementRow row = new AchievementRow(id, recordType, id_gamecenter, id_google, img,
                                                    title, description, target, reward);
            data.Add(row);
        }
    }

    public void Update()
    {
        UpdateAchievementData();
    }

    public void UpdateAchievementData()
    {
        foreach (AchievementRow row in AchievementDB)
        {
            if(row.Update())
            {
                shouldFlushToSave = true;
            }
        }
    }

    /// <summary>
    /// Saves only if an Update pass completed a row since the last flush or reset.
    /// </summary>
    public void FlushToSave()
    {
        if(shouldFlushToSave)
        {
            Singleton<GameSaveMgr>.Instance.Save();
            shouldFlushToSave = false;
        }
    }

    /// <summary>
    /// Retries the report for rows completed in this session; NotifyToServer skips rows already
    /// marked as synced.
    /// </summary>
    public void SyncAllAchievement()
    {
        foreach (AchievementRow row in AchievementDB)
        {
            if(row.IsCompleted)
            {
                row.NotifyToServer();
            }
        }
    }

    public string GetSaveString()
    {
        // For example, three rows flagged synced, unsynced, synced give "True,False,True", which
        // ResetData parses back by position.
        return string.Join(",", AchievementDB.Select(x => x.IsSyncedServer.ToString()).ToArray());
    }
    
}

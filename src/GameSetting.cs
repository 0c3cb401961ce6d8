/*
 * Holds gameplay tuning as a scene singleton set in Awake: per-mode stage lists, combo rewards,
 * bonuses, and graphic and speed settings. Init loads stages from GameDB's CRM_HEAD and slow-down
 * values from CRM_GlobalConfig, then registers the same load for campaign updates. QueryGameDB
 * rebuilds ConfigList with one stage list per mode 1 to 3; UpdateGameConfig then picks one into
 * stageList. The load returns 0 on success, 100 on an exception or a zero slow-down ratio, and 101
 * or 102 from VerifyData.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each Mode have dependent data, so we need a script to hold all config data of each mode
/// Mapping = config data per Stage.
/// </summary>
public class GameSetting : MonoBehaviour
{
    /// <summary>
    /// One stage row filled by QueryGameDB, which overwrites the trunk defaults with parsed values;
    /// index is the row's position in its mode's array.
    /// </summary>
    [System.Serializable]
    public class Stage
    {
        // Node config
        public int numberOfNode;
        public int waterSpeed;
        public int perfectBranch;
        public int greatBranch;
        public int normalBranch;
        public int index;

        // Trunk config
        public int perfectTrunk = 20;
        public int greatTrunk = 10;
        public int perfectDescreaseSpeed = 20;

        public Sprite TrunkTopSprite;
        public Sprite BranchTopSprite;
    }

    /// <summary>
    /// Combo reward row read by GetGoldComboValue and GetHeightComboValue.
    /// </summary>
    [System.Serializable]
    public class ComboConfig
    {
        public int gold;
        public int height;
    }

    /// <summary>
    /// Holds modes 1 to 3 at indices 0 to 2 in append order; Unity does not serialize nested lists,
    /// so this is only filled at runtime.
    /// </summary>
    public List<List<Stage>> ConfigList;
    public int trunkLength;
    public int branchLength;

    [Header("Bonus setting")]
    public int perfectBonus;
    public int greatBonus;
    [Space(5.0f)]
    public int perfectBranchBonus;
    public int greatBranchBonus;

    [SerializeField]
    public List<Stage> stageList;

    [SerializeField]
    public List<ComboConfig> comboConfigList;

    [HideInInspector]
    public static GameSetting Instance;

    #region Serialized variables

    [Header("Perfect Top")]
    public Sprite[] PerfectTrunkTops;
    public Sprite[] PerfectBranchTops;
    public float maximumTrunkWidth = 100f;
    public float greatBranchWidthRatio = 0.4f;
    public float perfectbranchWidthRatio = 0.7f;

    public int firstTrunkLength = 350;

    [Header("Up down setting")]
    public float waterFallSpeedRatio = 0.5f;
    public int forgivingAmount = 15;
    public float SlowDownRatio = 0.7f;
    public int SpeedApplySlowDown = 180;

    [Header("Branch Graphic setting")]
    public float BaseAngleBranch = 20.0f;
    public float RandomAngleBranch = 25.0f;
    public float PerfectFlowerPercent = 1.0f;
    public float GreatFlowerPercent = 0.5f;
    public float UseParticlePercent = 0.95f;
    public float BranchPerfect = 1.0f;
    public float BranchGreat = 0.95f;
    public int FlowerSkipToEnd = 2;

    [Header("Profile")]
    public float LowDeviceFlowerReduceRate = 0.5f;

    void Awake()
    {
        Instance = this;
    }
    #endregion
    public void Init()
    {
        QueryGameDB();

        // Each campaign update reruns QueryGameDB and rebuilds ConfigList, but stageList keeps the
        // previously chosen list until UpdateGameConfig runs again.
        GameDB.Instance.RegisterGameCampaignUpdate(QueryGameDB);
    }

    public int QueryGameDB()
    {
        int failureCode = 0;

        // Replaced before parsing, so an exception partway through leaves only the modes read so
        // far.
        ConfigList = new List<List<Stage>>();

        try
        {
            for (int modeIndex = 1; modeIndex <= 3; modeIndex++)
            {
                SimpleJSON.JSONArray masterData = GameDB.Instance.CRM_HEAD["GameSettingMode" + modeIndex].AsArray;

                List<GameSetting.Stage> stages = new List<GameSetting.Stage>();

                for (int stageIndex = 0; stageIndex < masterData.Count; stageIndex++)
                {
                    SimpleJSON.JSONNode node = masterData[stageIndex];

                    GameSetting.Stage ele = new GameSetting.Stage();

                    ele.index = stageIndex;
                    ele.numberOfNode = node["NumberOfNode"].AsInt;
                    ele.waterSpeed = node["WaterSpeed"].AsInt;
                    ele.perfectTrunk = node["PerfectTrunk"].AsInt;
                    ele.greatTrunk = node["GreatTrunk"].AsInt;
                    ele.perfectBranch = node["PerfectBranch"].AsInt;
                    ele.greatBranch = node["GreatBranch"].AsInt;
                    ele.normalBranch = node["NormalBranch"].AsInt;
                    ele.perfectDescreaseSpeed = node["PerfectDescreaseSpeed"].AsInt;

                    int changeStyleIndex = 0;
                    // PerfectImage is optional and defaults to index 0.
                    if (node.ContainsKey("PerfectImage"))
                        changeStyleIndex = node["PerfectImage"].AsInt;

                    Sprite currentSprite = null;
                    if (PerfectTrunkTops != null && changeStyleIndex >= 0 && changeStyleIndex < PerfectTrunkTops.Length)
                        currentSprite = PerfectTrunkTops[changeStyleIndex];
                    ele.TrunkTopSprite = currentSprite;

                    // When the branch index is out of range, currentSprite still holds the trunk
                    // sprite; with 3 trunk tops, 1 branch top and index 2, both fields get the
                    // third trunk sprite.
                    if (PerfectBranchTops != null && changeStyleIndex >= 0 && changeStyleIndex < PerfectBranchTops.Length)
                        currentSprite = PerfectBranchTops[changeStyleIndex];
                    ele.BranchTopSprite = currentSprite;

                    stages.Add(ele);
                }

                ConfigList.Add(stages);
            }

            // Parser combo data
            comboConfigList = new List<ComboConfig>();
            // Replaces any comboConfigList set in the Inspector with the CRM data.
            SimpleJSON.JSONArray comboConfigs = GameDB.Instance.CRM_HEAD["ComboSystem"].AsArray;

            for (int i = 0; i < comboConfigs.Count; i++)
            {
                SimpleJSON.JSONNode node = comboConfigs[i];
                ComboConfig ele = new ComboConfig();
                ele.gold = node["Gold"].AsInt;
                ele.height = node["Height"].AsInt;

                comboConfigList.Add(ele);
            }            
            
            forgivingAmount = GameDB.Instance.CRM_GlobalConfig["ForgivingAmount"]["Value"].AsInt;
            SlowDownRatio = GameDB.Instance.CRM_GlobalConfig["SlowDownRatio"]["Value"].AsFloat;
            // A zero ratio aborts with 100 before SpeedApplySlowDown is read.
            if (SlowDownRatio == 0)
            {
                return 100;
            }
            SpeedApplySlowDown = GameDB.Instance.CRM_GlobalConfig["SpeedApplySlowDown"]["Value"].AsInt;
        }
        catch
        {
            // Any exception while parsing returns 100 and skips VerifyData.
            return 100;
        }

        failureCode = VerifyData();

        return failureCode;

    }

    int VerifyData()
    {
        // case 1: Stage mode don't setting

        if (ConfigList.Count < 1)
            return 101;

        // case 2: Mode setting wrong
        foreach (List<GameSetting.Stage> stageConfig in ConfigList)
        {
            if (stageConfig.Count <= 0)
                return 102;
        }

        return 0;
    }

    public void UpdateGameConfig(int configIndex)
    {
        // Assigns the list itself, and throws for an index outside the range of ConfigList.
        stageList = ConfigList[configIndex];
    }

    public int GetHeightComboValue(int comboCount)
    {
        // Clamps large counts to the last row: with 4 rows, combo 7 gives min(6, 3) = 3. A count
        // of 0 or less gives a negative index and throws.
        int index = Mathf.Min(comboCount - 1, comboConfigList.Count - 1);
        
        return comboConfigList[index].height;
    }

    public int GetGoldComboValue(int comboCount)
    {
        int index = Mathf.Min(comboCount - 1, comboConfigList.Count - 1);

        return comboConfigList[index].gold;
    }
}

/*
 * Tracks the mode (row index) for the next round from recent stage results. Each row, read from
 * GameDB's CRM_NumberOfRun table, sets how many recent results must reach a stage to move up a row
 * and how many must fall below a stage to move down. Results go into a ten-slot ring buffer, which
 * is cleared after each move, so the next move needs a fresh streak.
 */
using SimpleJSON;

public class ChangeModeRule
{
    // Store past 10 stage passes
    const int MAX_STAGE_HISTORY_BUFFER = 10;

    ModeRow[] rows;
    // Index of mode
    int rowIndex;
    int length;
    /// <summary>
    /// Ring buffer of the last ten results, with the newest at historyIndex; -1 marks an empty
    /// slot, and historyIndex is -1 when nothing is stored.
    /// </summary>
    int[] stageHistory;
    int historyIndex;

    public ChangeModeRule(JSONArray json, int startIndex = 0)
    {
        rowIndex = startIndex;

        JSONArray data = GameDB.Instance.CRM_NumberOfRun;
        length = data.Count;
        rows = new ModeRow[length];
        for (int i = 0; i < length; i++)
        {
            rows[i].index = i;
            rows[i].levelupStageRequire = data[i].AsObject["LevelUpStage"].AsInt;
            rows[i].levelupStageTimes = data[i].AsObject["LevelUpTimes"].AsInt;
            rows[i].leveldownStageRequire = data[i].AsObject["LevelDownStage"].AsInt;
            rows[i].leveldownStageTimes = data[i].AsObject["LevelDownTimes"].AsInt;
        }

        stageHistory = new int[MAX_STAGE_HISTORY_BUFFER];
        ClearStageHistory();
    }

    void ClearStageHistory()
    {
        for (int i = 0; i < MAX_STAGE_HISTORY_BUFFER; i++)
        {
            stageHistory[i] = -1;
        }
        historyIndex = -1;
    }

    void AddStageHistory(int stagePass)
    {
        // Wraps from slot 9 to slot 0, overwriting the oldest result.
        historyIndex = (historyIndex + 1) % MAX_STAGE_HISTORY_BUFFER;
        stageHistory[historyIndex] = stagePass;
    }

    bool CheckLevelup()
    {
        // Last row
        if (rowIndex >= length - 1)
            return false;

        // Walks backward from the newest result, counting consecutive results at or above the
        // row's requirement, and an empty slot ends the walk with false. Example: with require 5
        // and times 3, newest-first 6, 7, 5 gives true, while 6, 4, 7 resets at 4 and returns
        // false at the first empty slot. A times value above ten can never be met.
        int step = historyIndex;
        // No history queue yet
        if (step < 0)
            return false;

        int count = 0;
        for (int i = 0; i < MAX_STAGE_HISTORY_BUFFER; i++)
        {
            // Staging history
            if (stageHistory[step] == -1)
            {
                return false;
            }

            if (stageHistory[step] >= rows[rowIndex].levelupStageRequire)
            {
                count++;
                if (count >= rows[rowIndex].levelupStageTimes)
                {
                    return true;
                }
            }
            else
            {
                count = 0;
            }

            step--;
            if (step < 0)
            {
                step += MAX_STAGE_HISTORY_BUFFER;
            }
        }

        return false;
    }

    bool CheckLevelDown()
    {
        // First row
        if (rowIndex == 0)
            return false;

        // Mirrors CheckLevelup but counts consecutive results strictly below
        // leveldownStageRequire.
        int step = historyIndex;
        // No history queue yet
        if (step < 0)
            return false;

        int count = 0;
        for (int i = 0; i < MAX_STAGE_HISTORY_BUFFER; i++)
        {
            // Staging history
            if (stageHistory[step] == -1)
            {
                return false;
            }

            if (stageHistory[step] < rows[rowIndex].leveldownStageRequire)
            {
                count++;
                if (count >= rows[rowIndex].leveldownStageTimes)
                {
                    return true;
                }
            }
            else
            {
                count = 0;
            }

            step--;
            if (step < 0)
            {
                step += MAX_STAGE_HISTORY_BUFFER;
            }
        }

        return false;
    }

    // Calculate mode of the next round
    public int UpdatePlayerStagePass(int stagePass)
    {
        AddStageHistory(stagePass);

        // Level up is tested first, so one result never causes both moves; starting in range, the
        // index stays within 0 to length - 1.
        if (CheckLevelup())
        {
            rowIndex++;
            ClearStageHistory();
        }
        else if (CheckLevelDown())
        {
            rowIndex--;
            ClearStageHistory();
        }

        return rowIndex;
    }
}

/*
 * Keeps one integer counter per RecordElement for gameplay records and round-trips them through a
 * comma-separated save string. Init clears the per-run counters and the array, then loads saved
 * values from GameSaveMgr. Set and Add do nothing while Game.EnableRecord is false.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Record which is related to Gameplay
/// </summary>
public class RunRecord : Singleton<RunRecord>
{
    private int[] recordData;
    private int runStreak; // counter to keep track of streak deaths
    private int distCounter;

    public RunRecord()
    {
        recordData = new int[(int)RecordElement.NUM_ELEMENT];
    }

    public void Init()
    {
        distCounter = 0; // recordData is not reset, so distCounter should be reset  only
        runStreak = 0;   // as same as distCounter
        Reset();
        ParseSave(Singleton<GameSaveMgr>.Instance.GetRunRecordSave());
    }

    public int Get(RecordElement id)
    {
        return recordData[(int)id];
    }

    public void Set(RecordElement id, int value)
    {
        if (!Game.EnableRecord)
        {
            return;
        }
        recordData[(int)id] = value;
    }

    public void Increase(RecordElement id)
    {
        Add(id, 1);
    }

    public void Add(RecordElement id, int value)
    {
        if (!Game.EnableRecord)
        {
            return;
        }
        recordData[(int)id] += value;
        // Recording a death also clears the streak counter.
        if (id == RecordElement.DIE)
        {
            runStreak = 0;
        }
    }

    /// <summary>
    /// Keeps only the largest distance passed in, so later lower values are ignored.
    /// </summary>
    public void SetRunDistance(int value)
    {
        if (value > distCounter)
        {
            distCounter = value;
        }
    }

    public string GetSaveString()
    {
        return string.Join(",", recordData.Select(x => x.ToString()).ToArray());
    }

    public void ParseSave(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            Reset();
            return;
        }

        // Fields are read by position. With "3,7" only the first two elements change and the rest
        // keep their previous values. Fields beyond NUM_ELEMENT are ignored, and int.Parse throws
        // on any non-numeric field.
        string[] splittedData = data.Split(',');
        int count = Mathf.Min((int)RecordElement.NUM_ELEMENT, splittedData.Length);
        for (int i = 0; i < count; ++i)
        {
            recordData[i] = int.Parse(splittedData[i]);
        }
    }

    public void Reset()
    {
        for (int i = 0; i < recordData.Length; ++i)
        {
            recordData[i] = 0;
        }
    }
}

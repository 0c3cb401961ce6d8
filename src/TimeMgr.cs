/*
 * Keeps a day counter that survives restarts through a pipe-separated save string and advances
 * when the online clock passes a stored midnight boundary. Setup must run before GetSaveString
 * returns anything, because the counter stays at -1 until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimeMgr
{
    enum State
    {
        INIT,
        FAIL,
        SUCCESS,
        WAITING_NEXT_REQUEST,
        REQUESTING,
        NONE
    };

    DateTime m_firstOnlineTime;
    int m_dayNumber = -1;
    public int DayNumber
    {
        get
        {
            return m_dayNumber;
        }
        private set
        {

        }
    }
    DateTime m_nextDayNumberInscrease;

    List<Action> m_dayChangeCallbackList;
    const float TOTAL_HOURS_PER_DAY = 24.0f;

    State m_state = State.NONE;

    public void Setup()
    {
        ParseSaveString();
    }

    void ParseSaveString()
    {
        string str = Singleton<GameSaveMgr>.Instance.GetTimeSaveString();
        if (string.IsNullOrEmpty(str))
        {
            // A first run starts at day 0, and the first online time is left at its default.
            m_dayNumber = 0;
            DateTime utc = Singleton<LoopFramework.LoopWrapper>.Instance.GetDateTimeNowSync();
            // The first increase lands at the next 00:00 of that clock.
            m_nextDayNumberInscrease = utc.Date.AddHours(TOTAL_HOURS_PER_DAY); // Next day
        }
        else
        {
            string[] strs = str.Split('|');
            // The fields are first online time, day number and next boundary; a failed parse
            // leaves that field at its type's default.
            DateTime.TryParse(strs[0], out m_firstOnlineTime);
            int.TryParse(strs[1], out m_dayNumber);
            DateTime.TryParse(strs[2], out m_nextDayNumberInscrease);
        }
    }

    public string GetSaveString()
    {
        // -1 means Setup has not run, so nothing is saved.
        if (m_dayNumber == -1)
            return string.Empty;
        return m_firstOnlineTime.ToString() + "|" + m_dayNumber.ToString() + "|" + m_nextDayNumberInscrease.ToString();
    }
    public int GetDayNumber()
    {
        // Offline, the stored count is returned without checking the clock.
        if (!Singleton<LoopFramework.LoopWrapper>.Instance.IsOnline)
            return m_dayNumber;

        DateTime now = Singleton<LoopFramework.LoopWrapper>.Instance.GetDateTimeNowSync();
        // At most one day is added per call, and the next boundary becomes the midnight after now.
        if (now > m_nextDayNumberInscrease)
        {
            ++m_dayNumber;
            m_nextDayNumberInscrease = now.Date.AddHours(TOTAL_HOURS_PER_DAY); // Next day
        }
        return m_dayNumber;
    }
    public TimeSpan GetTimeToNextDay()
    {
        DateTime now = Singleton<LoopFramework.LoopWrapper>.Instance.GetDateTimeNowSync();
        // This goes negative once the boundary has passed, until GetDayNumber moves it.
        return m_nextDayNumberInscrease - now;
    }
}

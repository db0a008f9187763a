using System;
using System.Collections.Generic;

/// <summary>
/// Daily challenge progress by month, saved as one record under a single key.
/// </summary>
public class DataDailyChallenge : Singleton<DataDailyChallenge>
{
    const string keyData = "DataDailyChallenge";

    /// <summary>
    /// Keyed by "year-month".
    /// </summary>
    Dictionary<string, DataDailyChallengeSave> dataSave;

    /// <summary>
    /// The daily picture being played; 1970-01-01 when none.
    /// </summary>
    public DateTime selectedDate = new DateTime(1970, 1, 1);

    void Awake()
    {
        dataSave = Singleton<GameSaveData>.Instance.Load<Dictionary<string, DataDailyChallengeSave>>(keyData);
        if (dataSave == null)
        {
            dataSave = new Dictionary<string, DataDailyChallengeSave>();
        }
    }

    void Save()
    {
        Singleton<GameSaveData>.Instance.Save(keyData, dataSave);
    }

    /// <summary>
    /// The first challenge day, index 0 of the daily pictures: the first day of the month of the
    /// first play, so paging back stops at that month.
    /// </summary>
    public DateTime GetStartDailyDate()
    {
        DateTime first = Singleton<DataStatistics>.Instance.GetFirstTimeDate();
        return new DateTime(first.Year, first.Month, 1);
    }

    /// <summary>
    /// Never null: a month with no record gets an empty one.
    /// </summary>
    public DataDailyChallengeSave GetOneDailyChallengeData(int year, int month)
    {
        string key = year + "-" + month;
        DataDailyChallengeSave data;
        if (!dataSave.TryGetValue(key, out data))
        {
            data = new DataDailyChallengeSave(DateTime.DaysInMonth(year, month));
            dataSave.Add(key, data);
        }
        return data;
    }

    public void SetDailyIsPlay(DateTime date)
    {
        GetOneDailyChallengeData(date.Year, date.Month).dayPlays[date.Day - 1] = true;
        Save();
    }

    public bool GetStateIsPlay(int year, int month, int day)
    {
        return GetOneDailyChallengeData(year, month).dayPlays[day - 1];
    }

    public void SetDailyWin(DateTime date)
    {
        GetOneDailyChallengeData(date.Year, date.Month).dayRecords[date.Day - 1] = 1;
        Save();
    }

    /// <summary>
    /// 0 while the day is not won.
    /// </summary>
    public int GetStateByDateTime(int year, int month, int day)
    {
        return GetOneDailyChallengeData(year, month).dayRecords[day - 1];
    }

    /// <summary>
    /// Crowns 0, 1 and 2 are for 10, 20 and all days of the month.
    /// </summary>
    public bool GetProCrownState(int year, int month, int index)
    {
        return GetOneDailyChallengeData(year, month).crowns[index];
    }

    public void SetProCrownState(int year, int month, int index)
    {
        GetOneDailyChallengeData(year, month).crowns[index] = true;
        Save();
    }
}

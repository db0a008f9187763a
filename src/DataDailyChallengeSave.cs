using System.Collections.Generic;

/// <summary>
/// One month of the daily challenge: for each day a record (1 once won) and whether it was played,
/// and the three crowns for 10, 20 and all days.
/// </summary>
public class DataDailyChallengeSave
{
    public List<int> dayRecords;
    public List<bool> dayPlays;
    public List<bool> crowns;

    /// <summary>
    /// For loading; the lists come from the save.
    /// </summary>
    public DataDailyChallengeSave() { }

    public DataDailyChallengeSave(int days)
    {
        dayRecords = new List<int>(new int[days]);
        dayPlays = new List<bool>(new bool[days]);
        crowns = new List<bool>(new bool[3]);
    }
}

/*
 * Keeps player statistics (play count, rated flag, first-play timestamp and a stored name with a
 * percentage) in one nested record, loaded from GameSaveData under a single key and written back
 * after every change. Awake loads or creates the record, so the other public members need Awake to
 * have run first.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class DataStatistics : Singleton<DataStatistics>
{
    class DataStatisticsSave
    {
        public DataStatisticsSave()
        {
            isRated = false;
            playtimes = 0;
            firstTimestamp = SolviVex.Utils.GetTimeStamp();
            resttPolyName = string.Empty;
            restPolyValue = 0;
        }

        public bool isRated
        {
            get;
            set;

        }

        public int playtimes
        {
            get;
            set;
        }

        public int firstTimestamp
        {
            get;
            set;
        }

        public float restPolyValue {

            get;set;
        }

        public string resttPolyName {

            get;set;
        }
    }


    /// <summary>
    /// The single storage key for the whole record.
    /// </summary>
    const string keyData = "DataStatistics";

    DataStatisticsSave dataSave;

    public int playTimes
    {
        get
        {
            return dataSave.playtimes;
        }
    }

    public bool isRated
    {
        get
        {
            return dataSave.isRated;
        }
    }

    void Awake()
    {
        InitData();
    }

    void InitData()
    {
        Debug.Log("polyart: data statistics init");
        // Any stored first timestamp at or before this fixed cutoff, in seconds since the Unix
        // epoch, is raised to the cutoff.
        System.DateTime cutoffDate = new DateTime(2018, 9, 1);
        System.DateTime epoch = new DateTime(1970, 1, 1);
        TimeSpan diff = cutoffDate - epoch;
        int cutoffTimestamp = (int)diff.TotalSeconds;
        try {
            // If Load throws, the message is logged and dataSave stays null, so a fresh record
            // replaces the stored one.
            dataSave = Singleton<GameSaveData>.Instance.Load<DataStatisticsSave>(keyData);
        }catch(Exception e)
        {
            Debug.Log("InitData exception = " + e.Message);
        }
        if (dataSave == null)
        {
            dataSave = new DataStatisticsSave();
            Save();
        }
        else
        {
            
            if(dataSave.firstTimestamp <= cutoffTimestamp)
            {
                Debug.Log("polyart: firstTimestamp = " + dataSave.firstTimestamp + " di = " + cutoffTimestamp);
                dataSave.firstTimestamp = cutoffTimestamp;
                Save();
            }
        }
    }

    void Save()
    {
        Singleton<GameSaveData>.Instance.Save(keyData, dataSave);
       
    }

    public bool IsFirstPlay()
    {
        // True only when StartGame has run exactly once.
        return playTimes==1;
    }

    public void SetRated()
    {
        dataSave.isRated = true;
        Save();
    }

    public void SetRestPoly(string name,float percent)
    {
        dataSave.restPolyValue = percent;
        dataSave.resttPolyName = name;
        Save();
    }

    public string GetRestPolyName() {
        return dataSave.resttPolyName;
    }

    public float GetRestPolyValue() {
        return dataSave.restPolyValue;
    }

    public void ClearRestPoly() {
        // Clearing stores an empty name and zero, then saves.
        SetRestPoly(string.Empty, 0f);
    }

    public void StartGame()
    {
        dataSave.playtimes++;
        Save();
    }

    public int GetFirstTimestamp()
    {
        return dataSave.firstTimestamp;
    }

    public DateTime GetFirstTimeDate()
    {
        DateTime dateTime = new DateTime(1970, 1, 1);
        // The stored seconds count from the Unix epoch, and the result is converted to local time.
        dateTime = dateTime.AddSeconds(Singleton<DataStatistics>.Instance.GetFirstTimestamp()).ToLocalTime();
        return dateTime;
    }

    public int GetPlayDay()
    {
        int time = SolviVex.Utils.GetTimeStamp();

        int seconds = time - dataSave.firstTimestamp;

        // A clock set earlier than the first timestamp still reports day 1.
        if (seconds < 0) {
            return 1;
        }

        // Integer division floors before CeilToInt, so 0 to 86399 seconds gives day 1 and 90000
        // seconds gives day 2.
        int day = Mathf.CeilToInt(seconds / (24*3600))+1;

        Debug.Log("polyart: get play day. seconds = " + seconds + " day = " + day);

        return day;
    }

   
}

/*
 * Turns CSV rows into SimpleSQL table models and runs the queries that choose which categories,
 * pictures, banners and daily pictures to show. Init must be called with a database manager before
 * any other DataManager method, because it stores the connection and creates the tables. Each
 * Insert method builds a model from every row of string fields, then either replaces the whole
 * table or upserts by key. The Get methods compare timestamps, in seconds since 1970-01-01, with
 * the current day or time. DataSetting keeps the sound, music and highlight switches in
 * GameSaveData and writes them back on every change.
 */
using SimpleSQL;
using System.Collections.Generic;
using UnityEngine;

public class DataCategory
{
    [PrimaryKey]
    public string name { get; set; }
    public int priority { get; set; }
    public int show { get; set; }
    public DataCategory() { }
    /// <summary>
    /// Fields are expected in the order name, priority, show; int.Parse throws on a missing or
    /// non-numeric number.
    /// </summary>
    public DataCategory(List<string> s)
    {
        name = s[0];
        priority = int.Parse(s[1]);
        show = int.Parse(s[2]);
    }

}

public class DataPics
{
    [PrimaryKey]
    public string pic_id { get; set; }
    public int priority { get; set; }
    public int type { get; set; }
    public string category { get; set; }
    public string tags { get; set; }
    public int show { get; set; }
    public string date { get; set; }
    [Indexed]
    public int timestamp { get; set; }
    public int is_safe { get; set; }
    public bool is_promo { get; set; }
    public int visible_day { get; set; }

    public DataPics() { }
    /// <summary>
    /// Expects at least nine fields; an empty priority becomes 0, while every other numeric field
    /// must parse.
    /// </summary>
    public DataPics(List<string> s)
    {
        pic_id = s[0];
        if (string.IsNullOrEmpty(s[1])) priority = 0;
        else priority = int.Parse(s[1]);
        type = int.Parse(s[2]);
        category = s[3];
        tags = s[4];
        show = int.Parse(s[5]);
        date = s[6];
        is_safe = int.Parse(s[7]);
        visible_day = int.Parse(s[8]);
        string dformat = "yyyyMMdd";
        // A space at index 8 means a time follows the date. The timestamp is the parsed value in
        // seconds since 1970-01-01 with no time-zone shift: 19700102 gives 86400, and 19700102
        // 01:30 gives 91800.
        if (date.IndexOf(' ') == 8) dformat = "yyyyMMdd HH:mm";
        System.DateTime startTime = new System.DateTime(1970, 1, 1);
        System.DateTime parseDate = System.DateTime.ParseExact(date, dformat, System.Globalization.CultureInfo.InvariantCulture);
        System.TimeSpan span = parseDate - startTime;
        timestamp = (int)span.TotalSeconds;
        // is_promo is set to false here and is not among the columns the insert methods write.
        is_promo = false;
    }
}

public class DataPromo
{
    [PrimaryKey]
    public string pic_id { get; set; }
    public int priority { get; set; }
    public int type { get; set; }
    public string category { get; set; }
    public string tags { get; set; }
    public int show { get; set; }
    public string date { get; set; }
    [Indexed]
    public int timestamp { get; set; }
    public int is_safe { get; set; }
    public bool is_promo { get; set; }
    public int visible_day { get; set; }
    public DataPromo() { }
    /// <summary>
    /// Parses the same nine-field layout as DataPics.
    /// </summary>
    public DataPromo(List<string> s)
    {
        pic_id = s[0];
        if (string.IsNullOrEmpty(s[1])) priority = 0;
        else priority = int.Parse(s[1]);
        type = int.Parse(s[2]);
        category = s[3];
        tags = s[4];
        show = int.Parse(s[5]);
        date = s[6];
        is_safe = int.Parse(s[7]);
        visible_day = int.Parse(s[8]);
        string dformat = "yyyyMMdd";
        if (date.IndexOf(' ') == 8) dformat = "yyyyMMdd HH:mm";
        System.DateTime startTime = new System.DateTime(1970, 1, 1);
        System.DateTime parseDate = System.DateTime.ParseExact(date, dformat, System.Globalization.CultureInfo.InvariantCulture);
        System.TimeSpan span = parseDate - startTime;
        timestamp = (int)span.TotalSeconds;
        is_promo = false;
    }

}

/// <summary>
/// Links a picture to one category, so a picture in several categories has several rows; there is
/// no key, so rows are removed by pic_id before new ones are added.
/// </summary>
public class DataCatPicMap
{
    [Indexed]
    public string pic_id { get; set; }
    [Indexed]
    public string category { get; set; }
}

public class DataBanner
{
    public string banner_id { get; set; }
    public string banner_type { get; set; }
    public string banner_pic { get; set; }
    public string banner_title { get; set; }
    public string banner_desc { get; set; }
    public string button_tag { get; set; }
    public string button_pic { get; set; }
    public string target_pics { get; set; }
    public string target_date { get; set; }
    [Indexed]
    public int timestamp { get; set; }

    public DataBanner() { }
    /// <summary>
    /// target_date must be exactly yyyyMMdd; it becomes seconds since 1970-01-01 in the same way as
    /// the picture dates.
    /// </summary>
    public DataBanner(List<string> s)
    {
        banner_id = s[0];
        banner_type = s[1];
        banner_pic = s[2];
        banner_title = s[3];
        banner_desc = s[4];
        button_tag = s[5];
        button_pic = s[6];
        target_pics = s[7];
        target_date = s[8];
        System.DateTime startTime = new System.DateTime(1970, 1, 1);
        System.DateTime parseDate = System.DateTime.ParseExact(target_date, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
        System.TimeSpan span = parseDate - startTime;
        timestamp = (int)span.TotalSeconds;
    }
}

public class DataDailyPics
{
    [PrimaryKey]
    public string pic_id { get; set; }
    public int priority { get; set; }
    public int type { get; set; }
    public string category { get; set; }
    public string tags { get; set; }
    public int show { get; set; }
    public string date { get; set; }
    [Indexed]
    public int timestamp { get; set; }
    public int is_safe { get; set; }
    public bool is_promo { get; set; }
    public int visible_day { get; set; }

    public DataDailyPics() { }
    /// <summary>
    /// Parses the same nine-field layout as DataPics.
    /// </summary>
    public DataDailyPics(List<string> s)
    {
        pic_id = s[0];
        if (string.IsNullOrEmpty(s[1])) priority = 0;
        else priority = int.Parse(s[1]);
        type = int.Parse(s[2]);
        category = s[3];
        tags = s[4];
        show = int.Parse(s[5]);
        date = s[6];
        is_safe = int.Parse(s[7]);
        visible_day = int.Parse(s[8]);
        string dformat = "yyyyMMdd";
        if (date.IndexOf(' ') == 8) dformat = "yyyyMMdd HH:mm";
        System.DateTime startTime = new System.DateTime(1970, 1, 1);
        System.DateTime parseDate = System.DateTime.ParseExact(date, dformat, System.Globalization.CultureInfo.InvariantCulture);
        System.TimeSpan span = parseDate - startTime;
        timestamp = (int)span.TotalSeconds;
        is_promo = false;
    }
}

public class DataManager : Singleton<DataManager>
{

    private SimpleSQL.SimpleSQLManager dbManager;
    public void Init(SimpleSQL.SimpleSQLManager db)
    {
        dbManager = db;
        CheckTables();
    }

    /// <summary>
    /// Calls SimpleSQL's CreateTable once for each of the six models.
    /// </summary>
    void CheckTables()
    {

        dbManager.CreateTable<DataCategory>();
        dbManager.CreateTable<DataPics>();
        dbManager.CreateTable<DataPromo>();
        dbManager.CreateTable<DataCatPicMap>();
        dbManager.CreateTable<DataBanner>();
        dbManager.CreateTable<DataDailyPics>();
    }

    public void InsertCategoryDatas(List<List<string>> datas)
    {
        // Clears the table first, so it ends up holding exactly the rows of this batch.
        dbManager.Execute("DELETE FROM DataCategory");
        foreach (List<string> item in datas)
        {
            DataCategory dataCategory = new DataCategory(item);
            string query = "INSERT INTO DataCategory (name, priority, show) VALUES (?, ?, ?)";
            dbManager.Execute(query, dataCategory.name, dataCategory.priority, dataCategory.show);

        }
    }

    public void InsertPicDatas(List<List<string>> datas)
    {
        List<DataCatPicMap> dataCatPicMaps = new List<DataCatPicMap>();
        foreach (List<string> item in datas)
        {
            DataPics dataPics = new DataPics(item);
            // A category field such as animal|food gives two map rows, one for each name.
            string[] categories = dataPics.category.Split('|');
            foreach (string cate in categories)
            {
                dataCatPicMaps.Add(new DataCatPicMap { pic_id = dataPics.pic_id, category = cate });
            }
            string query = "INSERT OR REPLACE INTO DataPics (pic_id, priority, type, category, tags, show, date, timestamp, is_safe, visible_day) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
            dbManager.Execute(query, dataPics.pic_id, dataPics.priority, dataPics.type, dataPics.category, dataPics.tags, dataPics.show, dataPics.date, dataPics.timestamp, dataPics.is_safe, dataPics.visible_day);
            // Deletes the picture's old mappings. The new ones wait in dataCatPicMaps and are
            // inserted after the loop, so this delete cannot remove them; if a pic_id appears
            // twice in one batch, the mappings from both rows are inserted.
            dbManager.Execute("DELETE FROM DataCatPicMap WHERE pic_id = ?", dataPics.pic_id);
        }
        dbManager.InsertAll(dataCatPicMaps);
    }

    public void InsertPromoDatas(List<List<string>> datas)
    {
        // Upserts by pic_id without clearing, so promos missing from this batch stay stored.
        foreach (List<string> item in datas)
        {
            DataPromo dataPromo = new DataPromo(item);
            string query = "INSERT OR REPLACE INTO DataPromo (pic_id, priority, type, category, tags, show, date, timestamp, is_safe, visible_day) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
            dbManager.Execute(query, dataPromo.pic_id, dataPromo.priority, dataPromo.type, dataPromo.category, dataPromo.tags, dataPromo.show, dataPromo.date, dataPromo.timestamp, dataPromo.is_safe, dataPromo.visible_day);
        }
    }

    public void InsertBannerDatas(List<List<string>> datas)
    {
        // Replaces the whole table, as with categories.
        dbManager.Execute("DELETE FROM DataBanner");
        foreach (List<string> item in datas)
        {
            DataBanner dataBanner = new DataBanner(item);
            string query = "INSERT INTO DataBanner (banner_id, banner_type, banner_pic, banner_title, banner_desc, button_tag, button_pic, target_pics, target_date, timestamp) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
            dbManager.Execute(query, dataBanner.banner_id, dataBanner.banner_type, dataBanner.banner_pic, dataBanner.banner_title, dataBanner.banner_desc, dataBanner.button_tag, dataBanner.button_pic, dataBanner.target_pics, dataBanner.target_date, dataBanner.timestamp);
        }
    }

    public void InsertDailyDatas(List<List<string>> datas)
    {
        // Upserts by pic_id without clearing the table.
        foreach (List<string> item in datas)
        {
            DataDailyPics dataPics = new DataDailyPics(item);
            string query = "INSERT OR REPLACE INTO DataDailyPics (pic_id, priority, type, category, tags, show, date, timestamp, is_safe, visible_day) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
            dbManager.Execute(query, dataPics.pic_id, dataPics.priority, dataPics.type, dataPics.category, dataPics.tags, dataPics.show, dataPics.date, dataPics.timestamp, dataPics.is_safe, dataPics.visible_day);
        }
    }

    public List<DataCategory> GetCategory()
    {
        // Returns only rows with show equal to 1, lowest priority first.
        return dbManager.Query<DataCategory>("SELECT * FROM DataCategory WHERE show == 1 ORDER BY priority ASC");
    }

    public List<DataPics> GetNewPics()
    {
        // base_timestamp is today's UTC midnight in seconds since 1970-01-01. The window leaves
        // out its lower end and keeps its upper end: on 1970-01-03 base is 172800, so a picture
        // dated 19700103 (172800) is returned and one dated 19700102 (86400) is not.
        System.DateTime startTime = new System.DateTime(1970, 1, 1);
        System.TimeSpan currentTime = System.DateTime.UtcNow.Date - startTime;
        int base_timestamp = (int)currentTime.TotalSeconds;
        List<DataPics> dataPics = dbManager.Query<DataPics>("SELECT * FROM DataPics WHERE DataPics.timestamp > ? AND DataPics.timestamp <= ? ORDER BY pic_id DESC", base_timestamp - 86400, base_timestamp);
        return dataPics;
    }

    public List<DataPics> GetCategoryPics(string category)
    {
        System.DateTime startTime = new System.DateTime(1970, 1, 1);
        System.TimeSpan currentTime = System.DateTime.UtcNow.Date - startTime;
        int base_timestamp = (int)currentTime.TotalSeconds;
        // Recent pictures in this category; unlike GetNewPics, both ends of the window are
        // included.
        List<DataPics> todayPicsByCategory = dbManager.Query<DataPics>("SELECT distinct DataPics.* FROM DataCatPicMap, DataPics WHERE DataCatPicMap.category = ? AND DataCatPicMap.pic_id = DataPics.pic_id AND DataPics.timestamp >= ? And DataPics.timestamp <= ? ORDER BY pic_id DESC", category, base_timestamp - 86400, base_timestamp);

        // Promos match DataPromo.category as a whole string and return the DataPics row, so a
        // promo appears only if its pic_id also exists in DataPics. Only promos dated before the
        // window are taken, lowest priority first.
        List<DataPics> dataPromos = dbManager.Query<DataPics>("SELECT distinct DataPics.* FROM DataPromo, DataPics WHERE DataPromo.category = ? AND DataPromo.pic_id = DataPics.pic_id And DataPromo.timestamp < ? ORDER BY priority ASC", category, base_timestamp - 86400);
        // Older pictures in the category, highest pic_id first.
        List<DataPics> dataPics = dbManager.Query<DataPics>("SELECT distinct DataPics.* FROM DataCatPicMap, DataPics WHERE DataCatPicMap.category = ? AND DataCatPicMap.pic_id = DataPics.pic_id AND DataPics.timestamp < ? ORDER BY pic_id DESC", category, base_timestamp - 86400);
        
        // Removes from the older list the first entry that matches each promo, so a promoted
        // picture is not listed twice.
        for (int i = 0; i < dataPromos.Count; i++)
            for (int j = 0; j < dataPics.Count; j++)
                if (dataPics[j].pic_id == dataPromos[i].pic_id)
                {
                    dataPics.RemoveAt(j);
                    break;
                }
        // Result order: recent pictures, then promos, then the remaining older pictures.
        List<DataPics> results = new List<DataPics>();
        results.AddRange(todayPicsByCategory);
        results.AddRange(dataPromos);
        results.AddRange(dataPics);
        return results;
    }

    public List<DataPics> GetAllPics()
    {
        System.DateTime startTime = new System.DateTime(1970, 1, 1);
        // Uses local DateTime.Now with its time of day, unlike the UTC midnight the other queries
        // use.
        System.TimeSpan now = System.DateTime.Now - startTime;
        int now_timestamp = (int)now.TotalSeconds;

        // Pictures whose visible_day equals the play day come first, then those with an earlier
        // visible_day. Pictures with a later visible_day, with show other than 1, or with a
        // timestamp not yet reached are left out.
        int pPlayDay = Singleton<DataStatistics>.Instance.GetPlayDay();
        // lan is empty, so appending it leaves the SQL unchanged.
        string lan = "";
        Debug.Log(string.Format("SELECT * FROM DataPics WHERE DataPics.visible_day = {0} AND DataPics.show = 1 AND DataPics.timestamp < {1} " + lan + " ORDER BY priority DESC", pPlayDay, now_timestamp));
        var activeData = dbManager.Query<DataPics>("SELECT * FROM DataPics WHERE DataPics.visible_day = ? AND DataPics.show = 1 AND DataPics.timestamp < ? " + lan + " ORDER BY priority DESC, timestamp DESC", pPlayDay, now_timestamp);

        var activeData2 = dbManager.Query<DataPics>("SELECT * FROM DataPics WHERE DataPics.visible_day < ? AND DataPics.show = 1 AND DataPics.timestamp < ? " + lan + " ORDER BY priority DESC, timestamp DESC", pPlayDay, now_timestamp);

        List<DataPics> results = new List<DataPics>();
        results.AddRange(activeData);
        results.AddRange(activeData2);
        return results;

    }

    public List<DataBanner> GetBanners()
    {
        List<DataBanner> datas = new List<DataBanner>();
        System.DateTime startTime = new System.DateTime(1970, 1, 1);
        System.TimeSpan currentTime = System.DateTime.UtcNow.Date - startTime;
        int base_timestamp = (int)currentTime.TotalSeconds;
        // Finds the newest banner date not after today's UTC midnight, then returns every banner
        // with that same date, ordered by banner_id as text; with no such banner the list is
        // empty.
        List<DataBanner> bannerDatas = dbManager.Query<DataBanner>("SELECT * FROM DataBanner WHERE DataBanner.timestamp <= ? ORDER BY timestamp DESC", base_timestamp);
        if (bannerDatas != null && bannerDatas.Count > 0)
        {
            datas = dbManager.Query<DataBanner>("SELECT * FROM DataBanner WHERE DataBanner.timestamp = ? ORDER BY banner_id ASC", bannerDatas[0].timestamp);
        }
        return datas;
    }

    public List<DataPics> GetBannerTargetPics(string picsName)
    {
        List<DataPics> datas = new List<DataPics>();
        if (!string.IsNullOrEmpty(picsName))
        {
            // Target ids are separated by |. Results keep that order, ids with no DataPromo row
            // are skipped, and only the first row for each id is kept.
            string[] targets = picsName.Split('|');
            for (int i = 0; i < targets.Length; i++)
            {
                // Reads DataPromo rows into DataPics objects, which works because the two share
                // their column names.
                var pDatas = dbManager.Query<DataPics>("SELECT * FROM DataPromo WHERE pic_id = ?", targets[i]);
                if (pDatas != null && pDatas.Count > 0)
                {
                    datas.Add(pDatas[0]);
                }
            }
        }
        return datas;
    }

    public List<DataDailyPics> GetDailyPics()
    {
        int pPlayDay = Singleton<DataStatistics>.Instance.GetPlayDay();
        string lan = "";
        Debug.Log(string.Format("SELECT * FROM DataDailyPics WHERE DataDailyPics.visible_day = {0} AND DataDailyPics.show = 1 " + lan + " ORDER BY priority DESC", pPlayDay));

        // Binds the literal 0 for visible_day, so pPlayDay only feeds the log line; results come
        // lowest priority first.
        var dailyData = dbManager.Query<DataDailyPics>("SELECT * FROM DataDailyPics WHERE DataDailyPics.visible_day = ? AND DataDailyPics.show = 1 " + lan + " ORDER BY priority ASC", 0);

        List<DataDailyPics> results = new List<DataDailyPics>();
        results.AddRange(dailyData);
        return results;
    }

    protected override void OnDestroy()
    {
        Debug.Log("<color=brown>DatabaseManager was Destroyed. Cleaning up...</color>");

        // Closes and disposes the connection before the base singleton teardown runs.
        dbManager.Close();
        dbManager.Dispose();

        base.OnDestroy();
    }

}

public class DataSetting : Singleton<DataSetting>
{
    /// <summary>
    /// The stored settings record; a new instance has sound and highlight on and music off.
    /// </summary>
    public class DataSettingSave
    {

        public bool sound;
        public bool music;
        public bool highlight;

        public DataSettingSave()
        {
            sound = true;
            music = false;
            highlight = true;
        }
    }


    #region public Methods    
    
    private DataSettingSave save;
    private const string SaveName = "DataSettingSave";

    private void Awake()
    {
        InitData();
    }
    /// <summary>
    /// When nothing is stored yet, the defaults are saved at once so later loads find a record.
    /// </summary>
    private void InitData()
    {        
        save = Singleton<GameSaveData>.Instance.Load<DataSettingSave>(SaveName);
        if (save == null)
        {            
            save = new DataSettingSave();
            Save();
        }
    }

    private void Save()
    {
        Singleton<GameSaveData>.Instance.Save<DataSettingSave>(SaveName, save);
    }

    /// <summary>
    /// The getters read the cached record filled in Awake.
    /// </summary>
    public bool GetGameSound()
    {
        return save.sound;
    }

    public bool GetHighlight()
    {
        return save.highlight;
    }


    public bool GetMusic()
    {

        return save.music;
    }


    public void SetGameSound(bool sound)
    {
        save.sound = sound;
        Save();
    }

    public void SetHighlight(bool highlight)
    {
        save.highlight = highlight;
        Save();
    }

    /// <summary>
    /// Starts or stops the music through UIControl before the choice is saved.
    /// </summary>
    public void SetMusic(bool music)
    {
        save.music = music;
        if (music)
            UIControl.gUIControl.PlayMusic();
        else
            UIControl.gUIControl.StopMusic();
        Save();
    }
    #endregion

}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts the game from the scene, before UIControl wakes: opens the database, imports the bundled
/// picture lists, then starts the ads and the store.
/// </summary>
public class GameLoader : MonoBehaviour
{
    public Canvas canvas;

    void Awake()
    {
        Singleton<DataManager>.Instance.Init(GetComponent<SimpleSQL.SimpleSQLManager>());
        for (int i = 0; i < 9; i++)
        {
            Singleton<DataLevelCsv>.Instance.InitedPartData(i);
        }
        Singleton<DataManager>.Instance.InsertPicDatas(Singleton<DataLevelCsv>.Instance.GetAllLevels());
        Singleton<DataManager>.Instance.InsertBannerDatas(ReadList("banner"));
        Singleton<DataManager>.Instance.InsertPromoDatas(ReadList("promo"));
        Singleton<DataManager>.Instance.InsertDailyDatas(ReadList("daily"));
        Singleton<AdLogicManager>.Instance.InitAds(canvas.transform);
        Singleton<IAPManager>.Instance.InitializePurchasing(null);
    }

    /// <summary>
    /// Rows of a bundled list in Resources/Level, split at commas, the header row dropped.
    /// </summary>
    List<List<string>> ReadList(string name)
    {
        TextAsset text = Resources.Load<TextAsset>("Level/" + name);
        List<List<string>> rows = new List<List<string>>();
        foreach (string line in text.text.Replace("\r\n", "\n").Split('\n'))
        {
            if (!string.IsNullOrEmpty(line))
            {
                rows.Add(new List<string>(line.Split(',')));
            }
        }
        rows.RemoveAt(0);
        return rows;
    }
}

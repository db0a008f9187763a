/*
 * Stores objects as JSON strings in PlayerPrefs under a key the caller chooses, and reads them
 * back.
 */
using UnityEngine;
using Newtonsoft.Json;

public class GameSaveData : Singleton<GameSaveData>
{
    public void Save<T>(string name, T data)
    {
        string valStr = JsonConvert.SerializeObject(data);
        PlayerPrefs.SetString(name, valStr);
        // PlayerPrefs.Save writes pending preferences to disk now; DefaultSave leaves out this
        // call.
        PlayerPrefs.Save();
    }

    public void DefaultSave<T>(string name, T data)
    {
        string valStr = JsonConvert.SerializeObject(data);
        PlayerPrefs.SetString(name, valStr);
    }

    public T Load<T>(string name)
    {
        string valStr = PlayerPrefs.GetString(name);
        // A missing key reads back as an empty string, so Load returns default(T), which is null
        // for classes, without deserializing.
        if (string.IsNullOrEmpty(valStr))
        {
            return default(T);
        }

        return JsonConvert.DeserializeObject<T>(valStr);
    }

    public string GetData(string name)
    {
        return PlayerPrefs.GetString(name);
    }

    public bool Exist(string name)
    {
        return PlayerPrefs.HasKey(name);
    }

}

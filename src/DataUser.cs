/*
 * Keeps the player's coin total and best score in memory, and writes the whole record through
 * GameSaveData after every change. Init runs from Awake and loads the saved record, or starts a
 * zero-filled one if none is saved. It then saves at once, so the key always exists afterwards.
 */
using UnityEngine;

public class DataUser : Singleton<DataUser>
{
    DataUserSave dataUserSave;
    const string DataUserSaveName = "DataUserSave";

    private void Awake()
    {
        Init();
    }

    public void Init()
    {
        dataUserSave = GameSaveData.Instance.Load<DataUserSave>(DataUserSaveName);
        if (dataUserSave == null)
        {
            dataUserSave = new DataUserSave();
        }

        Save();
    }

    void Save()
    {
        GameSaveData.Instance.Save(DataUserSaveName, dataUserSave);
    }

    public void AddCoin()
    {
        dataUserSave.coins++;
        Save();
    }

    public void AddCoins(int num)
    {
        dataUserSave.coins += num;
        Save();
    }

    public void ReduceCoins(int num)
    {
        dataUserSave.coins -= num;
        Save();
    }

    public void SetBestScore(int score)
    {
        // Only a higher score replaces the stored best, but Save still runs either way.
        if (score > dataUserSave.bestScore)
        {
            dataUserSave.bestScore = score;
        }
        Save();
    }

    public DataUserSave GetDataUser()
    {
        return dataUserSave;
    }
}

public class DataUserSave
{
    public int coins;
    public int bestScore;
    public DataUserSave()
    {
        coins = 0;
        bestScore = 0;
    }
}

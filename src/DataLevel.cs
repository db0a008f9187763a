/*
 * Stores per-level progress and two lists of level names through the GameSaveData singleton.
 * SaveLevel does not write at once: AddSaveTask puts the record in a static queue, dropping any
 * pending entry with the same key, and the RunTask coroutine writes one entry per frame until the
 * queue is empty. CreateDataLevel builds a new level record with every polygon unpainted when none
 * is stored, or when force is set. The finished-level list is loaded once and cached in a static
 * field, while the my-work list is read from storage again on every call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using SimpleJSON;

/// <summary>
/// One pending write: the save key and the level record to store under it.
/// </summary>
internal class SaveTask {

	public string taskKey;
	public DataLevelSave taskValue;

	/// <summary>
	/// Returns the same instance, so construction and setup fit in one expression.
	/// </summary>
	public SaveTask Init( string key, DataLevelSave value ){
		taskKey = key;
		taskValue = value;
		return this;
	}
}

public class DataLevel : Singleton<DataLevel> {

	/// <summary>
	/// Static, so the queue and the flag are shared by every DataLevel instance; taskRunning stays
	/// true while a RunTask chain is alive.
	/// </summary>
	static List<SaveTask> saveTasks = new List<SaveTask>();
	static bool taskRunning = false;

	static string FINISHED_LEVEL = "finishedLevel";
	static string MY_WORK_LEVEL = "myWorkLevel";
	static List<string> finishedLevel;
   
    static List<string> myWorkLevel;

	public void AddSaveTask( string key, DataLevelSave value ){
		SaveTask newTask = (new SaveTask ()).Init (key, value);

		// Each add removes the earlier task for its key, so at most one task per key is pending;
		// the newer value replaces it and moves to the back of the queue.
		for (int i = 0; i < saveTasks.Count; i++) {
			if (saveTasks [i].taskKey == key) {
				saveTasks.RemoveAt (i);
				break;
			}
		}

		saveTasks.Add(newTask);

		// Starts a coroutine only when no chain is running; otherwise the running chain picks up
		// the new task.
		if (!taskRunning) {
			taskRunning = true;
			StartCoroutine( RunTask ());
		} 
		
		
	}

	/// <summary>
	/// Writes the head task, waits one frame, then starts itself again, so saves go out one per
	/// frame; the flag clears only when a pass finds the queue empty.
	/// </summary>
	public IEnumerator RunTask(){
		if (saveTasks.Count > 0) {
			SaveTask task = saveTasks [0];

			Singleton<GameSaveData>.Instance.DefaultSave (task.taskKey, task.taskValue);

			saveTasks.RemoveAt (0);
			yield return null;
			
			StartCoroutine (RunTask ());
		} else {
			taskRunning = false;
		}

	}


	/// <summary>
	/// Reads storage directly and ignores the pending queue, so a record passed to SaveLevel is not
	/// stored until RunTask reaches it.
	/// </summary>
	public DataLevelSave LoadLevel(string key){
		return Singleton<GameSaveData>.Instance.Load<DataLevelSave> (key);		
	}

	public void SaveLevel(string key, DataLevelSave value){
		AddSaveTask (key, value);				
	}

    public List<string> LoadMyWorkLevels()
    {
        myWorkLevel = Singleton<GameSaveData>.Instance.Load<List<string>>(MY_WORK_LEVEL);
        if (myWorkLevel == null)
            myWorkLevel = new List<string>();
        return myWorkLevel;
    }
    public void SetMyWorkLevel(string name, bool isAdd = true)
    {
        LoadMyWorkLevels();
        if (isAdd)
        {
            if (!myWorkLevel.Contains(name))
                myWorkLevel.Add(name);
        }
        else
        {
            if (myWorkLevel.Contains(name))
                myWorkLevel.Remove(name);
        }
        Singleton<GameSaveData>.Instance.Save(MY_WORK_LEVEL, myWorkLevel);

    }
    public bool isPlayed(string name)
    {
        LoadMyWorkLevels();
        return myWorkLevel.Contains(name);
    }
    public void CleanWorksData()
    {
        // Stores null under the key; the static myWorkLevel list keeps its contents until the next
        // LoadMyWorkLevels call reads storage again.
        Singleton<GameSaveData>.Instance.Save<List<string>>(MY_WORK_LEVEL, null);

    }


    public DataLevelSave CreateDataLevel(string fileName, Define.LevelType levelType, PolyData levelData, bool force = false){
		DataLevelSave newData = null;

		// With force set, any stored record is ignored and replaced by a new one.
		if (!force)
			newData = LoadLevel (fileName);
        
		if ( newData == null) {            
            Dictionary<int, DataLevelSave.polyStatus> polys = new Dictionary<int, DataLevelSave.polyStatus>();
            
            // Polygon ids run from 1 to path.Count and all start as NONE; a path of 3 entries
            // gives keys 1, 2 and 3.
            for (int i = 1; i <= levelData.path.Count; i++)
            {
                polys.Add(i, DataLevelSave.polyStatus.NONE);
            }


            newData = new DataLevelSave(fileName, levelType, polys, levelData);			
			SaveLevel (fileName, newData);			
		}



		return newData;
	}

	public void SetFinishedLevel(string levelName, bool isAdd = true){
		LoadFinishedLevel ();

		if (isAdd) {
			if (!finishedLevel.Contains (levelName))
				finishedLevel.Add (levelName);
		} else {
			if (finishedLevel.Contains (levelName))
				finishedLevel.Remove (levelName);
		}
		// Written at once, not through the save queue.
		Singleton<GameSaveData>.Instance.DefaultSave(FINISHED_LEVEL, finishedLevel);
	}

	public List<string> LoadFinishedLevel(){
		// Storage is read only while the cached list is null, so later changes to the stored key
		// made elsewhere are not seen.
		if (finishedLevel == null)
			finishedLevel = Singleton<GameSaveData>.Instance.Load<List<string>>(FINISHED_LEVEL);
		
		if (finishedLevel == null)
			finishedLevel = new List<string> ();



		return finishedLevel;
	}

	public bool isFinishedLevel( string levelName ){
		LoadFinishedLevel ();

		return finishedLevel.Contains (levelName);
	}



}

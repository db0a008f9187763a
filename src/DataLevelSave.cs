using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Saved coloring state of one picture, keyed through fileName.
/// </summary>
public class DataLevelSave {
	

	public string fileName;
	public Define.LevelType levelType;

	/// <summary>
	/// The level finished falg.
	/// </summary>
	public bool levelFinished;

    /// <summary>
	/// The polys data.
	/// </summary>
    public Dictionary<int, polyStatus> polys;

	///
	/// The svg data from file of xml.
	/// 
	public PolyData levelData;


	public enum polyStatus
	{
		NONE,
		RIGHT,
		WRONG
	}

	#region 构造方法
	public DataLevelSave(string name, Define.LevelType type , Dictionary<int, polyStatus> polys , PolyData levelData){
		this.fileName = name;
		this.levelType = type;
		this.levelFinished = false;
		this.polys = polys;
		this.levelData = levelData;
    }    
    #endregion

    #region leveData process

    public bool isPainted(int index)
    {
        // An index missing from polys counts as not painted, not as an error.
        return polys.ContainsKey(index) && polys[index] == polyStatus.RIGHT;
    }
    #endregion






}

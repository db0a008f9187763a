/*
 * Loads level tables from CSV text assets under Resources/Level, one asset per category name in
 * conf, into the parallel mLevels lists. Awake must run first to build both lists. InitedPartData
 * then fills one category by index, and GetLevels or GetAllLevels return the rows parsed so far.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataLevelCsv : Singleton<DataLevelCsv>
{

	List<string> conf;

	string conf0 = "popular";
	string conf1 = "animal";
	string conf2 = "kids";
	string conf3 = "food";
	string conf4 = "nature";
	string conf5 = "art";
	string conf6 = "building";
	string conf7 = "fashion";
	string conf8 = "holiday";

	List<List<string>> mLevelPopularData;
	List<List<string>> mLevelAnimalData;
	List<List<string>> mLevelKidsData;
	List<List<string>> mLevelFoodData;
	List<List<string>> mLevelNatureData;
	List<List<string>> mLevelArtData;
	List<List<string>> mLevelBuildingData;
	List<List<string>> mLevelFashionData;
	List<List<string>> mLevelHolidayData;
	List<List<List<string>>> mLevels;

	void Awake()
	{
		conf		= new List<string>();

		conf.Add(conf0);
		conf.Add(conf1);
		conf.Add(conf2);
		conf.Add(conf3);
		conf.Add(conf4);
		conf.Add(conf5);
		conf.Add(conf6);
		conf.Add(conf7);
		conf.Add(conf8);

		mLevelPopularData 	= new List<List<string>>();
		mLevelAnimalData 	= new List<List<string>>();
		mLevelKidsData 		= new List<List<string>>();
		mLevelFoodData 		= new List<List<string>>();
		mLevelNatureData 	= new List<List<string>>();
		mLevelArtData 		= new List<List<string>>();
		mLevelBuildingData 	= new List<List<string>>();
		mLevelFashionData 	= new List<List<string>>();
		mLevelHolidayData 	= new List<List<string>>();
		mLevels 			= new List<List<List<string>>>();
		mLevels.Add(mLevelPopularData);
		mLevels.Add(mLevelAnimalData);
		mLevels.Add(mLevelKidsData);
		mLevels.Add(mLevelFoodData);
		mLevels.Add(mLevelNatureData);
		mLevels.Add(mLevelArtData);
		mLevels.Add(mLevelBuildingData);
		mLevels.Add(mLevelFashionData);
		mLevels.Add(mLevelHolidayData);
	}

	public void InitedPartData(int part)
	{
		InitData(part);
	}

	void InitData(int index)
	{
		// An index past the last category is ignored; a negative index throws.
		if (index >= conf.Count) return;

		TextAsset levelText = Resources.Load("Level/" + conf[index]) as TextAsset;
		// Turning CRLF into LF keeps a trailing carriage return off the last field of each row.
		var StrReplace = levelText.text.Replace("\r\n", "\n");
		string[] items = StrReplace.Split ('\n');

		foreach( string item in items )
		{
			if ( !string.IsNullOrEmpty( item ) )
			{
				List<string> strs = new List<string>();
				// Splits on every comma with no quote handling, so a field that contains a comma
				// becomes two fields.
				var bit = item.Split(',');
				foreach (var i in bit)
				{
					strs.Add(i);
				}
				mLevels[index].Add(strs);
			}
		}
		// Drops the first non-empty line as the header; a file with no non-empty lines throws
		// here. Each call appends rows, so each category should be loaded only once.
		mLevels[index].RemoveAt(0);
	}

	public List<List<string>> GetLevels(int index)
	{
		return mLevels[index];
	}

    public List<List<string>> GetAllLevels()
    {
        var list = new List<List<string>>();

		for (var i = 0; i < mLevels.Count; i++)
        {
            // Joins categories in conf order; a category not yet loaded adds nothing.
            list.AddRange(mLevels[i]);
        }
        return list;
    }
}

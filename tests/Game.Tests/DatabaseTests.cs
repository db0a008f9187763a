/*
 * Imports the same four picture rows twice and expects GetAllPics to list x2 and then x1, each
 * once, leaving out x3 (show 0) and x4 (visibleDay 7).
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class DatabaseTests
{
    /// <summary>
    /// Columns in import order: id, priority, a 0, the categories, an empty field, show, a date, a
    /// 1, then visibleDay.
    /// </summary>
    static List<string> Row(string id, int priority, int visibleDay, int show = 1)
    {
        return new List<string> { id, priority.ToString(), "0", "animal|kids", "", show.ToString(), "20250101", "1", visibleDay.ToString() };
    }

    [Fact]
    public void ImportedPicturesListTodaysFirstAndReimportReplaces()
    {
        Play.Start();
        var rows = new List<List<string>> { Row("x1", 9, 0), Row("x2", 1, 1), Row("x3", 5, 0, show: 0), Row("x4", 5, 7) };
        DataManager.Instance.InsertPicDatas(rows);
        DataManager.Instance.InsertPicDatas(rows);

        List<string> ids = DataManager.Instance.GetAllPics().Select(p => p.pic_id).Where(id => id.StartsWith("x")).ToList();
        Assert.Equal(new[] { "x2", "x1" }, ids);
    }
}

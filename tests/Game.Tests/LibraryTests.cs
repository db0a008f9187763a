/*
 * Drives the whole game through Play and checks the screens of UIControl.gUIControl. Play.Start
 * comes first, then text commands go through Play.Do, pictures open with Play.Open, and Play.Shown
 * tells whether a screen is active. Play.Restart checks what survives a restart: saved works,
 * daily wins, sound settings and the first-play date. The local Do helper runs each command and
 * then waits. PaintOne paints shape 1 of a library picture and exits, so that picture counts as
 * played. Two tests change process-wide state (CurrentCulture, Application.platform) and restore
 * it in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LibraryTests
{
    /// <summary>
    /// This is read on every use rather than stored, so after Play.Restart it returns whatever
    /// gUIControl then holds.
    /// </summary>
    static UIControl UI => UIControl.gUIControl;

    /// <summary>
    /// Gives the mDataLevelName of each UIPaintImageItem under the scroll's content, in the order
    /// GetComponentsInChildren returns them.
    /// </summary>
    static string[] Tiles(ScrollRect scroll)
    {
        return scroll.content.GetComponentsInChildren<UIPaintImageItem>().Select(t => t.mDataLevelName).ToArray();
    }

    /// <summary>
    /// Paints a library picture's shape 1 (the opening zoom centres it) and leaves.
    /// </summary>
    static void PaintOne(string pic)
    {
        Play.Open(pic, UI.uiLibrary.mScroll);
        Play.Do("drag UIPolyButton(Clone) 360 640");
        Do("call UIGame ExitGame", 3);
    }

    /// <summary>
    /// The wait goes out as a text command, so the default gives "wait 1"; only whole numbers are
    /// passed.
    /// </summary>
    static void Do(string command, float wait = 1)
    {
        Play.Do(command);
        Play.Do("wait " + wait);
    }

    /// <summary>
    /// Gives the full month name in the invariant culture, for example March, to compare with
    /// currentMonthText.
    /// </summary>
    static string Month(DateTime d)
    {
        return d.ToString("MMMM", System.Globalization.CultureInfo.InvariantCulture);
    }

    [Fact]
    public void LibraryScrollBuildsMoreTilesShowsRowsInViewAndBannersPageByDrag()
    {
        Play.Start();
        Assert.Equal(12, Tiles(UI.uiLibrary.mScroll).Length);
        // Position 0 must build more than the first 12 tiles. Then row 0's content is hidden and
        // row 6's is shown, and at position 1 the reverse ends hold, so only rows in view show
        // their content.
        Do("scroll mScroll 0");
        Transform content = UI.uiLibrary.mScroll.content;
        // A row counts as shown when its first child is active.
        Func<int, bool> shown = i => content.GetChild(i).GetChild(0).gameObject.activeSelf;
        Assert.True(Tiles(UI.uiLibrary.mScroll).Length > 12 && !shown(0) && shown(6));
        Do("scroll mScroll 1");
        Assert.True(shown(0) && !shown(content.childCount - 1));

        List<RectTransform> pages = UI.uiLibrary.mBannerScrollController.GetPages();
        // A drag ending at x 100 pages forward, to pages[1], and one ending at x 600 pages back,
        // to pages[0]. Either way the page reached must come to rest at x 360.
        Play.Do("drag PageSample 100 640");
        Assert.Equal(360f, Commands.Where(pages[1].gameObject).x);
        Play.Do("drag PageSample 600 640");
        Assert.Equal(360f, Commands.Where(pages[0].gameObject).x);

        // The last page, shown, is removed: a shown page keeps the marker. A page added then is shown.
        UIScrollRectController banner = UI.uiLibrary.mBannerScrollController;
        // count is the number of active pages, so count - 1 is the last shown page. It is brought
        // into view first so that the page removed is the one on screen.
        int count = pages.Count(p => p.gameObject.activeSelf);
        banner.LocateTargetHorizontalItem(count - 1, 0, false);
        banner.RemovePage(pages[count - 1]);
        Assert.Contains(banner.togglesLayout.transform.Cast<Transform>(), t => t.gameObject.activeSelf && t.GetChild(0).gameObject.activeSelf);
        Assert.True(banner.AddPage().gameObject.activeSelf);
    }

    [Fact]
    public void MyWorksListsPlayedPicturesNewestFirstAndOpensOneWhereItWasLeft()
    {
        Play.Start();
        PaintOne("p01");
        Do("call UILibrary ShowMyWorks");
        Assert.Equal(new[] { "p01" }, Tiles(UI.uiMyWorks.mScroll));
        // Its own thumbnail, read from the saved file, not the gray picture "p01".
        Assert.NotEqual("p01", UI.uiMyWorks.mScroll.content.GetComponentInChildren<UIPaintImageItem>().mImage.texture.name);
        Do("call UIMyWorks ShowLibrary");
        PaintOne("p04");
        Do("call UILibrary ShowMyWorks");
        // p04 was painted after p01, so it leads the list.
        Assert.Equal(new[] { "p04", "p01" }, Tiles(UI.uiMyWorks.mScroll));

        Play.Restart();
        Do("call UILibrary ShowMyWorks");
        // The same order after a restart means the played list is saved, not held in memory only.
        Assert.Equal(new[] { "p04", "p01" }, Tiles(UI.uiMyWorks.mScroll));
        Play.Open("p01", UI.uiMyWorks.mScroll);
        Assert.Equal("p01", UI.mCurrentDataLevel.fileName);
        // The picture reopens as it was left: button 0, the shape painted in PaintOne, is hidden,
        // and button 1 is still shown.
        Assert.Equal(new[] { false, true }, UI.uiGame.polyButtons.Take(2).Select(b => b.gameObject.activeSelf));
    }

    [Fact]
    public void TopicBannerOpensItsPicturesAndClosesToTheLibrary()
    {
        Play.Start();
        Do("call UIBannerItem(Clone) OnClick");
        Assert.Equal("Holiday", UI.uiTopicLibrary.mTitle.text);
        Assert.Equal(new[] { "t01", "t02", "t03" }, Tiles(UI.uiTopicLibrary.mScroll));

        Play.Open("t01", UI.uiTopicLibrary.mScroll);
        Assert.Equal("t01", UI.mCurrentDataLevel.fileName);
        // Exiting a game started from a topic returns to the topic list, not to the library;
        // DoClose then leads to the library.
        Do("call UIGame ExitGame", 3);
        Assert.True(Play.Shown("UITopicLibrary"));
        Do("call UITopicLibrary DoClose");
        Assert.True(Play.Shown("UILibrary") && !Play.Shown("UITopicLibrary"));
    }

    [Fact]
    public void DailyTodayIsFreeAndFinishingItWinsTheDayFillsTheBarAndCrowns()
    {
        Play.Start();
        DateTime today = DateTime.Now.Date;
        int days = DateTime.DaysInMonth(today.Year, today.Month);
        DataDailyChallenge daily = DataDailyChallenge.Instance;
        // Gives the on/off state of this month's three crowns, indexes 0 to 2.
        Func<bool[]> crowns = () => Enumerable.Range(0, 3).Select(i => daily.GetProCrownState(today.Year, today.Month, i)).ToArray();
        // Nine days already won; today makes ten.
        foreach (int d in Enumerable.Range(1, 10).Where(d => d != today.Day).Take(9))
            daily.SetDailyWin(today.AddDays(d - today.Day));
        // dailyTip is expected on while the month is not fully won, and off once every day is won.
        Assert.True(UI.uiLibrary.dailyTip.activeSelf);

        Do("call UILibrary ShowDaily");
        // Tiles run from today down to day 1 as dNN: on day 3 they are d03, d02, d01.
        Assert.Equal(Enumerable.Range(1, today.Day).Reverse().Select(d => "d" + d.ToString("00")), Tiles(UI.uiDaily.mScroll));
        // Only today's tile has mVideo hidden; every earlier day shows it.
        Assert.All(UI.uiDaily.mScroll.content.GetComponentsInChildren<UIPaintImageItem>(), t => Assert.Equal(t.dailyDate != today, t.mVideo.activeSelf));

        Play.Open("d" + today.Day.ToString("00"), UI.uiDaily.mScroll);
        Do("call UIBoard AutoComplete", 3);
        Do("call UIGame ExitGame", 3);
        Assert.True(Play.Shown("UIDaily"));
        // Today's state is checked again after Play.Restart, so the win must be saved.
        Assert.Equal(1, daily.GetStateByDateTime(today.Year, today.Month, today.Day));
        // The bar is wins over days in the month: ten wins in a 30-day month gives 10/30.
        Assert.Equal(10f / days, UI.uiDaily.mProgressBar.fillAmount);
        Assert.Equal(new[] { true, false, false }, crowns());
        Play.Restart();
        daily = DataDailyChallenge.Instance;
        Assert.Equal(1, daily.GetStateByDateTime(today.Year, today.Month, today.Day));

        // Wins every day of the month, later days included, so the month is complete.
        for (int d = 1; d <= days; d++)
            daily.SetDailyWin(today.AddDays(d - today.Day));
        Do("call UIDaily ShowLibrary");
        Assert.False(UI.uiLibrary.dailyTip.activeSelf);
        Do("call UILibrary ShowDaily");
        // With all days won the bar is full, barCrown[0] is shown and all three crowns are on.
        Assert.True(UI.uiDaily.mProgressBar.fillAmount == 1f && UI.uiDaily.barCrown[0].activeSelf);
        Assert.Equal(new[] { true, true, true }, crowns());
    }

    /// <summary>
    /// Sets firstTimestamp in the DataStatistics JSON to the local midnight of day, as whole
    /// seconds since 1970 in UTC. Then it restarts so the game reads the new value.
    /// </summary>
    static void FirstPlayed(DateTime day)
    {
        JObject stats = JObject.Parse(PlayerPrefs.GetString("DataStatistics"));
        stats["firstTimestamp"] = (int)(day.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds;
        PlayerPrefs.SetString("DataStatistics", stats.ToString());
        Play.Restart();
    }

    [Fact]
    public void DailyPagesBackOnlyToTheMonthOfTheFirstPlay()
    {
        Play.Start();
        // On a fresh start the first play is this month, so PreMonthClick must leave the label on
        // the current month.
        Do("call UILibrary ShowDaily");
        Play.Do("call UIDaily PreMonthClick");
        Assert.Equal(Month(DateTime.Now), UI.uiDaily.currentMonthText.text);

        // A player who first played last month.
        DateTime last = DateTime.Now.Date.AddMonths(-1);
        FirstPlayed(last);
        Do("call UILibrary ShowDaily");
        Do("call UIDaily PreMonthClick");
        Assert.Equal(Month(last), UI.uiDaily.currentMonthText.text);
        // The earlier month lists every one of its days, last first: a 31-day month gives d31 down
        // to d01.
        Assert.Equal(Enumerable.Range(1, DateTime.DaysInMonth(last.Year, last.Month)).Reverse().Select(d => "d" + d.ToString("00")), Tiles(UI.uiDaily.mScroll));
        Do("call UIDaily NextMonthClick");
        Assert.Equal(Month(DateTime.Now), UI.uiDaily.currentMonthText.text);
        // After NextMonthClick every tile's dailyDate falls in the current month again.
        Assert.All(UI.uiDaily.mScroll.content.GetComponentsInChildren<UIPaintImageItem>(), t => Assert.Equal(DateTime.Now.Month, t.dailyDate.Month));


        // Three months ago: the month before this one has no pictures in the list yet.
        DateTime first = DateTime.Now.Date.AddMonths(-3);
        FirstPlayed(first);
        Do("call UILibrary ShowDaily");
        for (int i = 0; i < 3; i++)
            Do("call UIDaily PreMonthClick");
        Assert.Equal(Month(first), UI.uiDaily.currentMonthText.text);
    }

    [Fact]
    public void TheFourScreensReachEachOther()
    {
        Play.Start();
        // The walk covers all 12 ordered pairs of the four screens. Each step calls Show plus the
        // target name without "UI" on the screen before it, for example "call UILibrary
        // ShowMyWorks".
        string[] path = { "UILibrary", "UIMyWorks", "UIDaily", "UIOption", "UILibrary", "UIDaily", "UIMyWorks", "UIOption", "UIMyWorks", "UILibrary", "UIOption", "UIDaily", "UILibrary" };
        for (int i = 1; i < path.Length; i++)
        {
            Do("call " + path[i - 1] + " Show" + path[i].Substring(2));
            // Exactly one of the four screens must be shown afterwards, and it must be the target.
            Assert.Equal(new[] { path[i] }, new[] { "UILibrary", "UIMyWorks", "UIDaily", "UIOption" }.Where(Play.Shown));
            // mGameType is daily only while UIDaily is the screen shown.
            Assert.Equal(path[i] == "UIDaily", UI.mGameType == Define.GameType.daily);
        }
    }

    [Fact]
    public void OptionsKeepSoundAndMusicAcrossARestartAndOpenRateContactAndGuide()
    {
        Play.Start();
        Do("call UILibrary ShowOption");
        // Defaults are sound on and music off, and no music playing.
        Assert.True(UI.uiOption.ToggleSound.isOn && !UI.uiOption.ToggleMusic.isOn && !UI.mMusic.isPlaying);
        Play.Do("click ToggleMusic");
        Play.Do("click ToggleSound");
        // Clicking both toggles turns music on and playing, and sound off.
        Assert.True(UI.mMusic.isPlaying);

        Play.Restart();
        // Both settings survive Play.Restart, and the music plays again at start.
        Assert.True(UI.mMusic.isPlaying);
        Do("call UILibrary ShowOption");
        Assert.True(!UI.uiOption.ToggleSound.isOn && UI.uiOption.ToggleMusic.isOn);
        Play.Do("click ToggleMusic");
        Assert.False(UI.mMusic.isPlaying);

        Play.Do("call UIOption Rate");
        Assert.Equal("market://details?id=" + Application.identifier, Application.lastOpenedURL);
        Play.Do("call UIOption Contact");
        // Contact's subject and body arrive percent-escaped: %20 for spaces and %0D%0A for the
        // line break.
        Assert.Equal("mailto:support@example.test?subject=My%20Subject&body=My%20Body%0D%0AFull%20of%20non-escaped%20chars", Application.lastOpenedURL);
        Do("call UIOption HowToPlay");
        Assert.True(Play.Shown("UIGuide(Clone)"));
    }

    [Fact]
    public void PictureQueriesAnswerFromImportedRows()
    {
        Play.Start();
        DataManager db = DataManager.Instance;
        DateTime midnight = DateTime.UtcNow.Date;
        // Uses the same column layout as DatabaseTests' Row, with priority 1, show 1 and
        // visibleDay 0 fixed.
        Func<string, string, string, List<string>> row = (id, cat, date) => new List<string> { id, "1", "0", cat, "", "1", date, "1", "0" };
        // GetCategory must give farm and then zoo, and leave out hidden, whose two numbers are
        // both 0.
        db.InsertCategoryDatas(new List<List<string>> { new List<string> { "zoo", "2", "1" }, new List<string> { "farm", "1", "1" }, new List<string> { "hidden", "0", "0" } });
        // The dates are read the same on a device with another calendar.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // th-TH defaults to the Thai Buddhist calendar, whose years differ from the Gregorian
        // ones. The import must therefore not depend on CurrentCulture. The finally restores the
        // culture even if an import throws.
        CultureInfo.CurrentCulture = new CultureInfo("th-TH");
        try
        {
            // x1 is twelve hours before today's UTC midnight and carries a time part, and x2 is
            // that midnight. x3 and x4 have fixed dates, with x4 the later.
            db.InsertPicDatas(new List<List<string>> { row("x1", "zoo", midnight.AddHours(-12).ToString("yyyyMMdd HH:mm", CultureInfo.InvariantCulture)),
                row("x2", "zoo", midnight.ToString("yyyyMMdd", CultureInfo.InvariantCulture)), row("x3", "zoo|farm", "20250101"), row("x4", "zoo", "20250102") });
            db.InsertPromoDatas(new List<List<string>> { row("x4", "zoo", "20250102") });
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        Assert.Equal(new[] { "farm", "zoo" }, db.GetCategory().Select(c => c.name));
        // Only the two recent rows count as new, newest first.
        Assert.Equal(new[] { "x2", "x1" }, db.GetNewPics().Select(p => p.pic_id));
        // zoo holds all four rows, latest date first; x3 is also the only row in farm.
        Assert.Equal(new[] { "x2", "x1", "x4", "x3" }, db.GetCategoryPics("zoo").Select(p => p.pic_id));
        Assert.Equal(new[] { "x3" }, db.GetCategoryPics("farm").Select(p => p.pic_id));
        // Ids are split on '|', kept in the given order, and the unknown id "nothing" is skipped.
        // t01 comes from the pictures loaded at start.
        Assert.Equal(new[] { "x4", "t01" }, db.GetBannerTargetPics("x4|nothing|t01").Select(p => p.pic_id));
    }

    [Fact]
    public void OneBackKeyPressClosesOnlyTheNewestDialog()
    {
        Play.Start();
        // The back key is handled on Android, and the platform is put back in finally so later
        // tests run as WindowsPlayer.
        Application.platform = RuntimePlatform.Android;
        try
        {
            Play.Open("p01", UI.uiLibrary.mScroll);
            Do("call Canvas ShowHintGuide");
            // Escape is held down for exactly one Engine.Frame, which is a single press.
            Input.SetKeyDown(KeyCode.Escape, true);
            Engine.Frame();
            Input.SetKeyDown(KeyCode.Escape, false);
            // Only the hint guide, opened last over the first-game guide, may close.
            Assert.True(!Play.Shown("UIHintsGuide(Clone)") && Play.Shown("UIGuide(Clone)"));
        }
        finally
        {
            Application.platform = RuntimePlatform.WindowsPlayer;
        }
    }

    [Fact]
    public void FirstGameGuidePagesHintGuideOnceAndRateStars()
    {
        Play.Start();
        Play.Open("p01", UI.uiLibrary.mScroll);
        ScrollRect pages = Commands.Find("mScrollPage").GetComponent<ScrollRect>();
        Play.Do("call UIGuide(Clone) ClickContinue");
        // The page position moves 0, 0.5, 1, so the guide has three pages, and the third
        // ClickContinue closes it.
        Assert.Equal(0.5f, pages.normalizedPosition.x);
        Play.Do("call UIGuide(Clone) ClickContinue");
        Assert.Equal(1f, pages.normalizedPosition.x);
        Do("call UIGuide(Clone) ClickContinue");
        Assert.False(Play.Shown("UIGuide(Clone)"));

        Do("call Canvas ShowHintGuide");
        Assert.True(Play.Shown("UIHintsGuide(Clone)"));
        Do("call UIHintsGuide(Clone) ClickCancel");
        Do("call Canvas ShowHintGuide");
        // The hint guide shows only once; after ClickCancel a second ShowHintGuide opens nothing.
        Assert.False(Play.Shown("UIHintsGuide(Clone)"));

        Do("call UIBoard AutoComplete", 3);
        // Finishing the first picture brings up the rate tip.
        Assert.True(Play.Shown("UITipRate(Clone)"));
        Do("click mStars3");
        Assert.False(Play.Shown("UITipRate(Clone)"));
        // Three stars closes the tip, leaves the player with 5 coins, opens the store page and
        // stops the rate tip from showing again.
        Assert.Equal(5, DataUser.Instance.GetDataUser().coins);
        Assert.Equal("market://details?id=" + Application.identifier, Application.lastOpenedURL);
        Assert.False(RateController.Instance.IsShowRate());

        Do("call UIGame ExitGame", 3);
        Play.Open("p04", UI.uiLibrary.mScroll);
        // A second picture opens without the first-game guide.
        Assert.False(Play.Shown("UIGuide(Clone)"));
    }
}

/*
 * Plays pictures end to end on the game screen. Opening a picture builds the board and the piece
 * tray, and dropping a piece on its outline paints it and saves it. The hint, number, zoom, pan
 * and music tools change the camera and the settings, and the last piece finishes the picture. The
 * tests read state through UIControl.gUIControl, DataLevel, ItemsManager and PlayerPrefs, and
 * restart the game to show what is kept across sessions. Colour reads a piece's rendered material
 * colour; comparing it with svgColor tells a painted piece from an unpainted one.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// Shorthand for the UIControl held in the static gUIControl field.
    /// </summary>
    static UIControl UI => UIControl.gUIControl;

    static Color Colour(UIPoly p)
    {
        // Passing true includes inactive children, so the renderer is found even when it is
        // hidden.
        return p.GetComponentInChildren<MeshRenderer>(true).material.color;
    }

    [Fact]
    public void OpeningAPictureBuildsBoardAndTrayAndZoomsToTheFirstShape()
    {
        Play.Start();
        Play.Open("p01");

        Assert.True(UI.uiGame.gameObject.activeSelf && !UI.uiLibrary.gameObject.activeSelf && !UI.uiLoading.gameObject.activeSelf);
        Assert.Equal(6, UI.uiBoard.polyList.Count);
        Assert.Equal(new[] { "1", "2", "3", "4", "5", "6" }, UI.uiGame.polyButtons.Where(b => b.gameObject.activeSelf).Select(b => b.mIndex.text));
        Vector3 first = UI.uiBoard.polyList[0].GetCenterPosition();
        Assert.Equal(2.5f, UI.uiBoard.cameraViewScale);
        Assert.Equal(new Vector3(first.x, first.y, UI.GetCameraDistanceByScale(2.5f)), UI.gameCamera.transform.position);
    }

    [Fact]
    public void APieceReadsItsPathInAnyCultureAndGreysToItsOwnLightness()
    {
        Play.Start();
        CultureInfo culture = CultureInfo.CurrentCulture;
        // German culture writes decimals with a comma, so the path has to be parsed the same way
        // whatever the current culture is.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // The points are shifted and the path normalised. "M0.5,0L512.5,0L512,128.5" comes
            // back as "L0,0L512,0L511.5,128.5Z": each x loses 0.5, y is kept, every point becomes
            // L and the path is closed with Z.
            UIPoly poly = UIPoly.Create(UI.uiBoard.transform, "M0.5,0L512.5,0L512,128.5", new Color(0.5f, 0.5f, 0.5f), 0);
            Assert.Equal("L0,0L512,0L511.5,128.5Z", poly.svgPath);
            // A mid grey of 0.5 greys to a lightness of 0.5, checked to three decimals.
            poly.ToGray();
            Assert.Equal(0.5f, poly.grayColor.r, 3);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void APieceOnItsOutlinePaintsAndIsKeptAfterLeavingAndOpeningAgain()
    {
        Play.Start();
        Play.Open("p01");
        // The opening zoom centres shape 1; above the picture is no outline.
        Play.Do("drag UIPolyButton(Clone) 360 640");
        // Painting shape 1 is saved: the level loaded again reports it painted, and its mesh shows
        // its svgColor.
        Assert.True(DataLevel.Instance.LoadLevel("p01").isPainted(1));
        Assert.Equal(UI.uiBoard.polyList[0].svgColor, Colour(UI.uiBoard.polyList[0]));
        // Dropping the next piece far below the centre misses its outline, so the saved level
        // string is unchanged and that piece's button stays in the tray.
        string saved = PlayerPrefs.GetString("p01");
        Play.Do("drag UIPolyButton(Clone) 360 1200");
        Assert.Equal(saved, PlayerPrefs.GetString("p01"));
        Assert.True(UI.uiGame.polyButtons[1].gameObject.activeInHierarchy);

        // The tile reloads its picture only for a later time stamp, in whole seconds.
        Thread.Sleep(1000);
        Play.Do("call UIGame ExitGame");
        Play.Do("wait 2");
        Assert.True(UI.uiLibrary.gameObject.activeSelf && !UI.uiGame.gameObject.activeSelf);
        // Leaving the game writes Up01.png to the save folder, lists p01 among my works and
        // reloads the tile with a picture 512 wide.
        Assert.True(File.Exists(Path.Combine(Play.Save, "Up01.png")));
        Assert.Contains("p01", DataLevel.Instance.LoadMyWorkLevels());
        UIPaintImageItem tile = UI.uiLibrary.mScroll.content.GetComponentsInChildren<UIPaintImageItem>().First(t => t.mDataLevelName == "p01");
        Assert.Equal(512, tile.mImage.texture.width);

        Play.Restart();
        Play.Open("p01");
        // After a restart, shape 1's button is gone and its piece is painted, while shape 2 is
        // still unpainted.
        Assert.Equal(new[] { false, true }, UI.uiGame.polyButtons.Take(2).Select(b => b.gameObject.activeSelf));
        Assert.Equal(UI.uiBoard.polyList[0].svgColor, Colour(UI.uiBoard.polyList[0]));
        Assert.NotEqual(UI.uiBoard.polyList[1].svgColor, Colour(UI.uiBoard.polyList[1]));
    }

    [Fact]
    public void AHintZoomsToTheOutlineAndAtZeroAVideoGivesTen()
    {
        Play.Start();
        Play.Open("p01");
        Play.Do("call UIGame ToggleHint");
        // The hint centres shape 2 200 px above the middle of the screen.
        Play.Do("drag UIPolyButton(Clone)#2 360 840");
        Assert.Equal(UI.uiBoard.polyList[1].GetCenterPosition().x, UI.gameCamera.transform.position.x);
        Assert.True(DataLevel.Instance.LoadLevel("p01").isPainted(2));
        // The saved items string records hintCount 39 after this one use.
        Assert.Contains("\"hintCount\":39", PlayerPrefs.GetString(ItemsManager.ITEMS_SAVE_NAME));

        // The rest of the hints used up.
        ItemsManager.Instance.hint.ReduceCount(39);
        Assert.False(UI.uiGame.isHintOn);
        // Cancelled on its second page, the fetch dialog opens again on its first.
        Play.Do("call UIGame ToggleHint");
        Play.Do("wait 0.5");
        // Continue moves the fetch dialog to its second page, and Cancel closes it there.
        Play.Do("call UIGetHints(Clone) ClickContinue");
        Play.Do("call UIGetHints(Clone) ClickCancel");
        Play.Do("wait 1");
        Play.Do("call UIGame ToggleHint");
        Play.Do("wait 0.5");
        Assert.True(Play.Shown("UIGetHints(Clone)"));
        // A normalizedPosition.x of 0 means the dialog's scroll is back on its first page.
        Assert.Equal(0f, Commands.Find("UIGetHints(Clone)").GetComponentInChildren<UnityEngine.UI.ScrollRect>().normalizedPosition.x);
        Play.Do("call UIGetHints(Clone) ClickWatch");
        Play.Do("wait 1");
        // Watching the video gives ten hints and turns hint mode back on.
        Assert.Equal(10, ItemsManager.Instance.hint.getCount());
        Assert.True(Play.Shown("UIGotHints(Clone)") && UI.uiGame.isHintOn);
        // The next picture starts with hint off, and the idle tip comes after 8 s.
        Play.Do("call UIGame ExitGame");
        Play.Do("wait 1");
        Play.Open("p06");
        Play.Do("wait 6");
        Assert.True(Play.Shown("mUseHintTips"));

        // Offline no video is ready, so Watch shows the unavailable tip and hint mode stays off;
        // reachability is restored in finally.
        Application.internetReachability = NetworkReachability.NotReachable;
        try
        {
            Play.Restart();
            Play.Open("p01");
            Play.Do("call UIGame ToggleHint");
            ItemsManager.Instance.hint.ReduceCount(10);
            Play.Do("call UIGame ToggleHint");
            Play.Do("call UIGetHints(Clone) ClickWatch");
            Play.Do("wait 1");
            Assert.True(Play.Shown("UITipVideoUnavailable(Clone)") && !UI.uiGame.isHintOn);
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    [Fact]
    public void ToolsSwitchNumbersZoomPanAndMusic()
    {
        Play.Start();
        Play.Open("p01");
        GameObject number = UI.uiBoard.polyList[1].GetComponentInChildren<TextMesh>(true).gameObject;
        // The number toggle hides the shape labels and then shows them again.
        Play.Do("call UIGame ToggleNumber");
        Assert.False(number.activeSelf);
        Play.Do("call UIGame ToggleNumber");
        Assert.True(number.activeSelf);

        Transform cam = UI.gameCamera.transform;
        // One wheel step out, then zoom out: the camera returns to the origin at originFocalDist
        // and the labels hide.
        Play.Do("wheel UIBoard -1");
        Play.Do("call UIGame ToggleZoom");
        Play.Do("wait 1");
        Assert.Equal(new Vector3(0, 0, UI.originFocalDist), cam.position);
        Assert.False(number.activeSelf);
        // A wheel of 0.5 from scale 1 gives scale 1.5, and the labels show again at that scale.
        Play.Do("wheel UIBoard 0.5");
        Assert.Equal(UI.GetCameraDistanceByScale(1.5f), cam.position.z);
        Assert.True(number.activeSelf);
        Play.Do("drag UIBoard 300 500");
        // The picture follows the pointer: 60 and 140 px at scale 1.5 move the camera 40 and 93.3.
        Assert.Equal(40f, cam.position.x, 2);
        Assert.Equal(93.33f, cam.position.y, 2);
        // Further zoom toggles go to scale 1 and then to the distance for minMatchScale.
        Play.Do("call UIGame ToggleZoom");
        Play.Do("wait 1");
        Assert.Equal(1f, UI.uiBoard.cameraViewScale);
        Play.Do("call UIGame ToggleZoom");
        Play.Do("wait 1");
        Assert.Equal(UI.GetCameraDistanceByScale(UI.uiBoard.minMatchScale), cam.position.z);

        // The first toggle starts the music and saves the setting as on; the second stops it and
        // saves it as off.
        Play.Do("call UIGame ToggleSound");
        Assert.True(UI.mMusic.isPlaying && DataSetting.Instance.GetMusic());
        Play.Do("call UIGame ToggleSound");
        Assert.False(UI.mMusic.isPlaying || DataSetting.Instance.GetMusic());
    }

    [Fact]
    public void TheLastPieceFinishesThePictureAndItsPhotoIsSaved()
    {
        Play.Start();
        Play.Open("p01");
        // Six drops, each at the centre after a zoom-out, paint every shape of p01.
        for (int i = 0; i < 6; i++)
        {
            // Zoomed out, a lifted piece zooms the board to its outline in the middle.
            Play.Do("call UIGame ToggleZoom");
            Play.Do("wait 1");
            Play.Do("drag UIPolyButton(Clone) 360 640");
        }
        // The level is recorded as finished as soon as the last piece is placed.
        Assert.Contains("p01", DataLevel.Instance.LoadFinishedLevel());
        Play.Do("wait 2");
        // The save button stays hidden until the rating step is over.
        Assert.False(Play.Shown("mSaveButton"));
        Play.Do("click mStars4");
        Play.Do("wait 3");
        // A four-star rating brings no rate prompt; the picture then shows every true colour, the
        // watermark, the save button and the completed top bar.
        Assert.False(RateController.Instance.IsShowRate());
        Assert.All(UI.uiBoard.polyList, p => Assert.Equal(p.svgColor, Colour(p)));
        Assert.True(Play.Shown("mWaterMask") && Play.Shown("mSaveButton") && Play.Shown("mTopComplete"));

        Play.Do("call UIGame SavePhoto");
        // Saving writes exactly one PNG into Gallery/album under the save folder and shows the
        // saved tip.
        Assert.Single(Directory.GetFiles(Path.Combine(Play.Save, "Gallery", "album"), "*.png"));
        Assert.True(Play.Shown("UITipSaved(Clone)"));

        Play.Do("wait 3");
        Play.Do("call UIGame ExitGame");
        Play.Do("wait 2");
        Play.Open("p01");
        Play.Do("wait 1");
        // Reopening the finished picture shows an empty tray and no rate tip, with the completed
        // view straight away.
        Assert.Empty(UI.uiGame.polyButtons);
        Assert.False(Play.Shown("UITipRate(Clone)"));
        Assert.True(Play.Shown("mSaveButton") && Play.Shown("mTopComplete"));
    }
}

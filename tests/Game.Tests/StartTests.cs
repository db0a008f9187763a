/*
 * Checks the library after a start: scrolled to the top, the list shows exactly DataManager's
 * pictures in the same order, with the right badges, and the banner scroller holds the Holiday and
 * VIP banners.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void LibraryShowsTodaysPicturesWithBadgesAndBanners()
    {
        Play.Start();
        Play.Do("scroll mScroll 0");
        Engine.Run(1f);

        UIPaintImageItem[] tiles = UIControl.gUIControl.uiLibrary.mScroll.content.GetComponentsInChildren<UIPaintImageItem>();
        Assert.Equal(DataManager.Instance.GetAllPics().Select(p => p.pic_id), tiles.Select(t => t.mDataLevelName));
        Assert.Equal(18, tiles.Length);
        // 18 tiles are expected, and p09 and p15 must not be among them.
        Assert.DoesNotContain(tiles, t => t.mDataLevelName == "p09" || t.mDataLevelName == "p15");
        UIPaintImageItem pay = tiles.First(t => t.mDataLevelName == "p03");
        // p03 is new and paid, while p02 is video-locked and not new.
        Assert.True(pay.mNew.activeSelf && pay.mPay.activeSelf && !pay.mVideo.activeSelf);
        UIPaintImageItem video = tiles.First(t => t.mDataLevelName == "p02");
        Assert.True(!video.mNew.activeSelf && video.mVideo.activeSelf);

        string banners = Play.Do("tree mBannerScrollController");
        Assert.Contains("\"Holiday\"", banners);
        Assert.Contains("\"VIP\"", banners);
    }
}

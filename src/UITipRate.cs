/*
 * A five-star rating dialog. Init wires each star toggle to a handler only when exactly five are
 * assigned; BeforeShow wires them if needed and clears every star. Turning a star on adds 5 coins,
 * then after 0.05 seconds reports that star count to RateController and closes. BeforeClose calls
 * SetIsRated(true).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITipRate : UIFloatDialog
{
    public List<Toggle> mStars;
    private bool init = false;

    private void Star() //刚开始评级
    {
        init = false;
        Init();
    }

    public void Init() {
        if (mStars != null && mStars.Count == 5) {
            mStars[0].onValueChanged.AddListener(StarOne);
            mStars[1].onValueChanged.AddListener(StarTow);
            mStars[2].onValueChanged.AddListener(StarThree);
            mStars[3].onValueChanged.AddListener(StarFour);
            mStars[4].onValueChanged.AddListener(StarFive);
            init = true;
        }
    }

    protected override void BeforeShow ()
	{
        if (!init) Init();
        if (mStars != null && mStars.Count > 0) {
            foreach (var star in mStars) {
                // Clearing fires onValueChanged with false, which the star handlers ignore, so
                // resetting never rates.
                star.isOn = false;
            }
        }
	}
    protected override void BeforeClose()
    {
        Singleton<RateController>.Instance.SetIsRated(true);
    }

    public void StarOne(bool ison) {
        if (ison) {
            StarMark(1);
        }
    }
    public void StarTow(bool ison)
    {
        if (ison)
        {
            StarMark(2);
        }
    }
    public void StarThree(bool ison)
    {
        if (ison)
        {
            StarMark(3);
        }
    }
    public void StarFour(bool ison)
    {
        if (ison)
        {
            StarMark(4);
        }
    }
    public void StarFive(bool ison)
    {
        if (ison)
        {
            StarMark(5);
        }
    }
    public void StarMark(int num) {
        Debug.Log("Starnum: " + num);
        // Coins are added for every star turned on, before the delayed close.
        Singleton<DataUser>.Instance.AddCoins(5);
        StartCoroutine(DoWaitFor(0.05f,()=> {
            Singleton<RateController>.Instance.Rate(num);
            Close(true);
        }));
    }

    IEnumerator DoWaitFor(float time, Callback cb)
    {
        yield return new WaitForSeconds(time);
        if (cb != null)
        {
            cb();
        }
    }
}

using UnityEngine;

/// <summary>
/// The rate dialog is offered until the player has rated once; the rated flag is kept by
/// DataStatistics.
/// </summary>
public class RateController : Singleton<RateController>
{
    public bool IsShowRate()
    {
        return !Singleton<DataStatistics>.Instance.isRated;
    }

    /// <summary>
    /// Only setting it is kept: once rated, the dialog is not offered again.
    /// </summary>
    public void SetIsRated(bool rated)
    {
        if (rated)
            Singleton<DataStatistics>.Instance.SetRated();
    }

    /// <summary>
    /// Any rating opens the store page through UIOption.Rate.
    /// </summary>
    public void Rate(int stars)
    {
        Debug.Log("polyart: rate stars = " + stars);
        SetIsRated(true);
        UIControl.gUIControl.uiOption.Rate();
    }
}

/// <summary>
/// A placement picture: a SelfAdUnitAsset with the size key it is listed under.
/// </summary>
public class SelfAdPlacementUnitAsset : SelfAdUnitAsset
{
    public string size;

    /// <summary>
    /// SelfAdPlacementUnitData sets no priority, so every picture weighs 1; a weight of 0 would
    /// never be picked.
    /// </summary>
    public SelfAdPlacementUnitAsset()
    {
        priority = 1;
    }
}

/// <summary>
/// Sizes of the in-house ad tiles: the banner card (550x300) and the list item (310x310).
/// </summary>
public enum SelfAdPlacementSize
{
    SIZE_CARD,
    SIZE_ITEM
}

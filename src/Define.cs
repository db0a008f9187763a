/// <summary>
/// Holds shared enums with explicit numeric values, so GameType starts at 20 and PolyLayer at 8
/// rather than zero.
/// </summary>
public class Define
{
    public enum GameType
    {
        normal = 20,
        daily = 21,
    }
    public enum PolyLayer
    {
        poly1 = 8,
        poly2 = 9,
        poly3 = 10
    }

    public enum LevelType
    {
        normal = 0,
        video = 1,
        pay = 2,
        virtualCoin = 3,
        videoOrPay = 4,
        payOrCoin = 5,
    }
    
}

// Stand-in for UnityEngine.UI's layout groups and UnityEngine.RectOffset: they hold their values; no layout is computed.
namespace UnityEngine
{
    [System.Serializable]
    public class RectOffset
    {
        public int left, right;
    }
}

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : MonoBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}

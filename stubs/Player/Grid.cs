// Unity player stand-in: the layout Unity's UI computes for the scene's lists of tiles (a
// GridLayoutGroup with a ContentSizeFitter on the scroll content): rows of cells from the top, and
// the content as tall as its rows, so the ScrollRect has room to scroll.
using UnityEngine;

public class Grid : MonoBehaviour
{
    public int columns = 2;
    public Vector2 cell = new Vector2(360, 300);

    void LateUpdate()
    {
        RectTransform rect = (RectTransform)transform;
        int n = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf)
                continue;
            ((RectTransform)child).anchoredPosition = new Vector2((n % columns - (columns - 1) * 0.5f) * cell.x, -(n / columns + 0.5f) * cell.y);
            n++;
        }
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, (n + columns - 1) / columns * cell.y);
    }
}

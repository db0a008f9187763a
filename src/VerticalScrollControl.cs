/*
 * Shows only the rows of a vertical ScrollRect near the viewport by toggling each row's first
 * child. Awake turns off horizontal scrolling, optionally listens to scroll changes, and sizes the
 * window as the rows fitting the viewport plus two. Rows are checked two per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VerticalScrollControl : MonoBehaviour
{
    public bool addVisibleListener;
	public ScrollRect mScrollRect;
    public RectTransform viewPort;
    private int canShowVerticalItemNum;
    public RectTransform itemsParent;

    public float verticalItemHeight;
    public float VerticalItemSpacing;

    private void Awake()
    {
        mScrollRect.horizontal = false;

        if (addVisibleListener) { 
            mScrollRect.onValueChanged.AddListener(SetItemsVisible);
        }
        canShowVerticalItemNum = (int)(viewPort.sizeDelta.y / (verticalItemHeight + VerticalItemSpacing)) + 2;
    }

    public void SetItemsVisible(Vector2 pos)
    {
        StopCoroutine(DoSetItemsVisible());
        StartCoroutine(DoSetItemsVisible());
    }

    IEnumerator DoSetItemsVisible()
    {
        float maxY = verticalItemHeight * 0.5f;
        // A row shows when its y plus the parent's y lies strictly between these bounds. Example:
        // height 200, spacing 10, 6 rows: maxY 100, minY 100 - 1260 = -1160.
        float minY = maxY + -(verticalItemHeight + VerticalItemSpacing) * canShowVerticalItemNum;

        for (int i = 0; i < itemsParent.childCount; i++)
        {
            float posY = itemsParent.GetChild(i).GetComponent<RectTransform>().anchoredPosition.y + itemsParent.anchoredPosition.y;
            if (posY < maxY && posY > minY)
            {
                itemsParent.GetChild(i).GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                itemsParent.GetChild(i).GetChild(0).gameObject.SetActive(false);
            }

            if ((i + 1) % 2 == 0)
            {
                yield return null;
            }
        }
    }
}

/*
 * Lets the player pick a numbered shape from a scrolling list and drag it onto its matching shape
 * on the board. A press records where and when it began, and FixedUpdate polls the pointer each
 * physics step until CanDrag allows a drag. The button then leaves the list for the game view, a
 * placeholder holds its list slot, and a screen-space match rectangle around the target is
 * computed. OnDrag moves the button and broadcasts found or missed messages as the shape enters or
 * leaves that rectangle. On release the button either animates onto the target and broadcasts a
 * paint message or slides back, and ReturnToBottom restores the list state; drags that never
 * qualify go to the scroll view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIPolyButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
{

    public UIPoly mPoly;

    public Transform mPolyParent;

    public Text mIndex;

    [SerializeField]
    Material mMaterial;
    private Transform mParent;
    private bool isPointDown = false;
    private bool isDragging = false;

    private Vector2 mBeginTouchPosition = Vector2.zero;

    /// <summary>
    /// Vertical screen offset added to the pointer while dragging, scaled from a 720-pixel-wide
    /// reference; as initialised the product is zero, so the shape follows the pointer exactly.
    /// </summary>
    private float dragOffsetY = 0 * Screen.width / 720;
    /// <summary>
    /// Time.time at the last press; CanDrag needs 0.5 s since then for a hold-to-drag.
    /// </summary>
    private float pointTime = 0;

    private UIPoly targetPoly;
    private UIGame uiGame;
    private UIBoard uiBoard;
    private Coroutine relativePolyCoroutine;

    public UIPolyButton dummyPoly;

    private Vector3 originPosition;
    private float originDrawFactor;
    private float polyButtonScale = 0;

    /// <summary>
    /// Screen rectangle as x1, y1, x2, y2 (minimum corner then maximum corner), filled by
    /// SetMatchArea and read by IsInMatchArea, so it must be set before OnDrag tests it.
    /// </summary>
    private float[] matchArea;
    /// <summary>
    /// Local z values for a button resting in the list and for a lifted button.
    /// </summary>
    private const float POLY_LAYER_1 = -1f, POLY_LAYER_2 = -2f;
    private const float POLY_MATCH_RANGE = 200f;

    private bool areaHints = false;

    public float gameCameraFactor = 1.25f;

    /// <summary>
    /// Board shapes near the target, filled by SetRelativePoly on first use and emptied by
    /// RevertRelativePoly.
    /// </summary>
    List<UIPoly> relativePolys = new List<UIPoly>();

    private void Awake()
    {
        uiGame = UIControl.gUIControl.uiGame;
        uiBoard = UIControl.gUIControl.uiBoard;
    }

    /// <summary>
    /// Instantiates the button prefab under parent at the resting layer depth and keeps parent so
    /// ReturnToBottom can put the button back; DuplicatePoly also uses this method to make the
    /// placeholder.
    /// </summary>
    public static UIPolyButton Create(Transform parent)
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/UIPolyButton")) as GameObject;
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(0, 0, POLY_LAYER_1);
        go.transform.localScale = Vector3.one;
        UIPolyButton b = go.GetComponent<UIPolyButton>();
        b.mParent = parent;
        return b;
    }

    /// <summary>
    /// Indices are 1-based, so a shape with index 3 maps to element 2 of the board list.
    /// </summary>
    public void SetPoly(UIPoly poly)
    {
        mPoly = poly;

        mPoly.ChangeMaterial(mMaterial);
        mPoly.ChangeLayer(Define.PolyLayer.poly2);

        mIndex.text = poly.index.ToString();

        List<UIPoly> targetPolyList = uiBoard.GetPolyList();

        targetPoly = targetPolyList[mPoly.index - 1];
    }

    /// <summary>
    /// Darkens each channel by 0.2 and clamps at zero, so a red of 0.15 becomes 0.
    /// </summary>
    private Color GetDarkColor()
    {
        return new Color(Mathf.Max(0, mPoly.svgColor.r - 0.2f), Mathf.Max(0, mPoly.svgColor.g - 0.2f), Mathf.Max(0, mPoly.svgColor.b - 0.2f));
    }

    public void SetButtonScale()
    {
        polyButtonScale = GetPolyButtonScale();
    }

    /// <summary>
    /// Projects the target's centre to screen pixels and spans a box of its size times the combined
    /// camera and button scale, corrected for screen width. For example, a 100×60 target at (400,
    /// 500) with _s = 2 gives x from 300 to 500 and y from 440 to 560. polyButtonScale adds 0
    /// unless SetButtonScale ran first.
    /// </summary>
    public void SetMatchArea()
    {
        Vector2 targetSize = targetPoly.GetSize();
        Vector3 targetPos = UIControl.gUIControl.gameCamera.WorldToScreenPoint(targetPoly.transform.position);
        float realScreenFactor = ((float)Screen.width) / 720;
        float _s = (uiBoard.cameraViewScale + polyButtonScale) * realScreenFactor;

        float x1 = targetPos.x - targetSize.x * _s * 0.5f;
        float y1 = targetPos.y - targetSize.y * _s * 0.5f;

        float x2 = targetPos.x + targetSize.x * _s * 0.5f;
        float y2 = targetPos.y + targetSize.y * _s * 0.5f;

        matchArea = new float[] { x1, y1, x2, y2 };
    }

    /// <summary>
    /// Relates the shape's draw factor to a 400-unit reference against the button's larger side;
    /// drawFactor 1 on a 200×100 rect gives 2.
    /// </summary>
    private float GetPolyButtonScale()
    {
        RectTransform R = transform.GetComponent<RectTransform>();
        float _w = R.sizeDelta.x;
        float _h = R.sizeDelta.y;
        float s = 400 * mPoly.drawFactor / Mathf.Max(_w, _h);
        return s;
    }

    /// <summary>
    /// Saves the start position that PlayNotMatch later returns to, then reparents the button under
    /// the game view at the lifted layer and registers it as uiGame's current button.
    /// </summary>
    private void DuplicatePoly()
    {
        originDrawFactor = mPoly.drawFactor;
        Debug.Log("polyart: camera scale = " + uiBoard.cameraViewScale);
        originPosition = transform.position;

        uiGame.curPolyButton = this;
        transform.SetParent(uiGame.transform);
        Vector3 _v = transform.localPosition;
        _v.z = POLY_LAYER_2;
        transform.localPosition = _v;

        // The placeholder takes this shape's list slot so the layout keeps its gap. It is
        // destroyed after the 0.4 s scale animation or by ReturnToBottom, so the callback first
        // checks whether it is already gone.
        if (dummyPoly == null)
        {
            dummyPoly = Create(mParent);
        }

        dummyPoly.transform.SetSiblingIndex(mPoly.index - 1);

        SetMatchArea();
        Debug.Log(string.Format("polyart: match area x1={0} y1={1} x2={2} y2={3} ", matchArea[0], matchArea[1], matchArea[2], matchArea[3]));

        Debug.Log("polyart: duplicatePoly scale = " + polyButtonScale);

        StartCoroutine(
            PlayScale(
                    polyButtonScale,
                    new Callback(() =>
                    {
                        if (dummyPoly == null)
                            return;
                        Destroy(dummyPoly.gameObject);
                        dummyPoly = null;
                    })
        ));


        // Switches to drag appearance: the list label and stroke are hidden and the number shows
        // on the shape.
        mIndex.gameObject.SetActive(false);
        mPoly.ActiveStroke(false);
        mPoly.ActiveNumber(true);
        mPoly.SetNumberColor();

        // When area hints are on and the board is zoomed to at least the number threshold, nearby
        // shapes are greyed for 3 s, then restored by RevertRelativePoly.
        if (areaHints)
            if (uiBoard.cameraViewScale >= uiBoard.numberShowScale)
            {
                ShowRelativePoly();
                relativePolyCoroutine = StartCoroutine(DoWaitFor(3f, new Callback(RevertRelativePoly)));
            }
    }

    /// <summary>
    /// Redraws at the given scale at once; the 0.4 s wait happens only when a callback is given,
    /// and then precedes it.
    /// </summary>
    IEnumerator PlayScale(float scale, Callback callback = null)
    {
        transform.position = transform.position;
        mPoly.Draw(scale, false);

        if (callback != null)
        {
            yield return new WaitForSeconds(0.4f);
            callback.Invoke();
        }
    }

    /// <summary>
    /// Moves the button linearly over about 0.1 s by the vector from the shape's centre to the
    /// saved origin, then snaps to the end so frame timing cannot leave it short.
    /// </summary>
    IEnumerator PlayNotMatch(Callback callback)
    {
        Vector3 position = transform.position;
        Vector3 start = mPoly.GetCenterPosition();
        Vector3 end = originPosition;
        float totalTime = 0.1f;
        float deltaTime = 0f;
        while (deltaTime < totalTime)
        {
            Vector3 pos = position + (end - start) * deltaTime / totalTime;
            transform.position = pos;
            yield return new WaitForEndOfFrame();
            deltaTime += Time.deltaTime;
        }
        transform.position = position + (end - start);
        yield return null;
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Redraws the shape at board scale and moves it so its centre lands on the target's screen
    /// point, converted to UI-camera world space. The easing is 1 - cos, which gives about 0.29 at
    /// half time, so the motion starts slow and speeds up.
    /// </summary>
    IEnumerator PlayMatch(Callback callback)
    {
        mPoly.ActiveNumber(false);
        StartCoroutine(PlayScale(uiBoard.cameraViewScale, null));

        Vector3 position = transform.position;
        Vector3 start = mPoly.GetCenterPosition();
        Vector3 end = UIControl.gUIControl.uiCamera.ScreenToWorldPoint(targetPoly.GetScreenPosition(UIControl.gUIControl.gameCamera));
        float totalTime = 0.1f;
        float deltaTime = 0f;
        while (deltaTime < totalTime)
        {
            float lerp = 1 - Mathf.Cos((deltaTime / totalTime) * Mathf.PI * 0.5f);
            transform.position = position + (end - start) * lerp;
            yield return new WaitForEndOfFrame();
            deltaTime += Time.deltaTime;
        }
        transform.position = position + (end - start);
        yield return null;
        if (callback != null)
        {
            callback.Invoke();
        }
    }

    /// <summary>
    /// Greys the target and every unpainted neighbour at 0.5; the neighbour list is built only when
    /// it is empty.
    /// </summary>
    void ShowRelativePoly()
    {
        if (relativePolys.Count == 0)
        {
            SetRelativePoly();
        }
        if (relativePolys.Count > 0)
            for (int i = 0; i < relativePolys.Count; i++)
            {
                if (!uiBoard.polySaver.isPainted(relativePolys[i].index))
                    relativePolys[i].ToGray(0.5f);
            }
        targetPoly.ToGray(0.5f);
    }

    /// <summary>
    /// Cancels the pending 3 s timer, recolours the neighbours and an unpainted target at the
    /// board's scale, then empties the list so the next show rebuilds it.
    /// </summary>
    void RevertRelativePoly()
    {
        if (relativePolyCoroutine != null)
        {
            StopCoroutine(relativePolyCoroutine);
            relativePolyCoroutine = null;
        }
        for (int i = 0; i < relativePolys.Count; i++)
        {
            uiBoard.AutoPolyColor(relativePolys[i], uiBoard.cameraViewScale, false);
        }

        if (!uiBoard.polySaver.isPainted(targetPoly.index))
        {
            uiBoard.AutoPolyColor(targetPoly,
                    uiBoard.cameraViewScale, false);
        }

        relativePolys.Clear();
    }

    /// <summary>
    /// Collects every board shape other than the target whose centre lies within 100 times the
    /// board draw factor, measured on x and y only; with a factor of 0.5 the radius is 50.
    /// </summary>
    void SetRelativePoly()
    {
        float limit = 100f * uiBoard.polyDrawFactor;
        foreach (UIPoly p in uiBoard.polyList)
        {
            if (p != targetPoly)
            {
                float dis = GetVector2Distance(targetPoly.GetCenterPosition(), p.GetCenterPosition());

                if (dis <= limit)
                {
                    relativePolys.Add(p);
                }

            }
        }
    }

    /// <summary>
    /// Undoes DuplicatePoly: the button goes back under the saved parent in its index slot at the
    /// resting layer, with list appearance and uiGame.SetIntoScrollRect applied.
    /// </summary>
    void ReturnToBottom()
    {
        if (dummyPoly != null)
            Destroy(dummyPoly.gameObject);
        uiGame.curPolyButton = null;
        transform.SetParent(mParent);
        transform.SetSiblingIndex(mPoly.index - 1);
        uiGame.SetIntoScrollRect(mPoly);

        Vector3 _v = transform.localPosition;
        _v.z = POLY_LAYER_1;
        transform.localPosition = _v;
        mIndex.gameObject.SetActive(true);
        mPoly.ActiveStroke(true);
        mPoly.ActiveNumber(false);
        RevertRelativePoly();
        
        // Recolours the target even when it is painted, unlike the check in RevertRelativePoly.
        uiBoard.AutoPolyColor(targetPoly, uiBoard.cameraViewScale, false);
    }

    /// <summary>
    /// Bounds are inclusive, so a point exactly on an edge counts as inside.
    /// </summary>
    bool IsInMatchArea(Vector3 screenPos)
    {
        if (matchArea[0] <= screenPos.x && matchArea[1] <= screenPos.y)
            if (matchArea[2] >= screenPos.x && matchArea[3] >= screenPos.y)
                return true;
        return false;
    }

    float GetVector2Distance(Vector2 one, Vector2 two)
    {
        return Mathf.Sqrt(Mathf.Pow(two.x - one.x, 2) + Mathf.Pow(two.y - one.y, 2));
    }

    IEnumerator DoWaitFor(float time, Callback cb)
    {
        yield return new WaitForSeconds(time);
        if (cb != null)
            cb.Invoke();
    }

    /// <summary>
    /// A drag starts after a 0.5 s hold with the pointer within 5 reference pixels of the press
    /// point, or at once after a vertical move of 100 reference pixels. Because &amp;&amp; binds
    /// tighter than ||, the vertical move alone is enough. Both distances scale by Screen.width /
    /// 720, so on a 1440-wide screen they become 10 and 200 pixels.
    /// </summary>
    bool CanDrag(float x, float y)
    {
        bool waitForTime = (Time.time - pointTime) >= 0.5f;
        float realScreenFactor = ((float)Screen.width) / 720;
        float dis = 5 * realScreenFactor;
        float canDragValue_Max = 100 * realScreenFactor;
        bool canDragMoveY = (Mathf.Abs(y - mBeginTouchPosition.y) >= canDragValue_Max);
        bool canDragMoveTouch = Mathf.Abs(y - mBeginTouchPosition.y) <= dis && Mathf.Abs(x - mBeginTouchPosition.x) <= dis;
        return waitForTime && canDragMoveTouch || canDragMoveY;
    }

    /// <summary>
    /// Runs once per drag: setting the flag turns later polls into no-ops. It stops scroll inertia,
    /// shows the item hint when that is enabled and switched on, otherwise the board hint when
    /// zoomed under 1.2, and then lifts the button.
    /// </summary>
    void DraggingControl(float x, float y)
    {
        if (!isDragging && CanDrag(x, y))
        {
            isDragging = true;
            isPointDown = false;

            uiGame.mScrollRect.StopMovement();
            if (Singleton<ItemsManager>.Instance.hintEnabled && uiGame.isHintOn)
            {
                Singleton<ItemsManager>.Instance.hint.Show(targetPoly);
            }
            else if (uiBoard.cameraViewScale < 1.2f)
            {
                StartCoroutine(uiBoard.StartGameHint(targetPoly, false));
            }
            DuplicatePoly();
        }
    }

    /// <summary>
    /// Polls while pressed because a hold without movement produces no drag events; mobile players
    /// read the first touch and other platforms read the mouse.
    /// </summary>
    void FixedUpdate()
    {
        if (isPointDown)
        {
            if ((Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android))
            {
                DraggingControl(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
            }
            else
            {
                DraggingControl(Input.mousePosition.x, Input.mousePosition.y);
            }
        }
    }

    /// <summary>
    /// The outcome rests on uiBoard.isTargetPolyHighlight rather than a fresh area test.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (isPointDown)
            isPointDown = false;
        if (isDragging)
        {
            uiBoard.StopHint();
            isDragging = false;

            if (uiBoard.isTargetPolyHighlight)
            {
                StartCoroutine(PlayMatch(new Callback(
                    () =>
                    {
                        // A match paints the target and hides this button, which still returns to
                        // its list slot while inactive.
                        Messenger.Broadcast(UIControl.GAME_PAINT_POLY, targetPoly);
                        gameObject.SetActive(false);
                        ReturnToBottom();
                    }
                )));
            }
            else
            {
                StartCoroutine(PlayNotMatch(
                    new Callback(
                        () =>
                        {
                            ReturnToBottom();
                        }
                    )
                ));
            }
        }
    }

    /// <summary>
    /// Clears drag state and records the press position and time for CanDrag.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        isPointDown = true;
        isDragging = false;
        mBeginTouchPosition = eventData.position;
        pointTime = Time.time;
    }

    /// <summary>
    /// Begin and end events always go to the scroll view, so its drag state stays paired even when
    /// the button takes over.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        uiGame.mScrollRect.OnBeginDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        uiGame.mScrollRect.OnEndDrag(eventData);
    }

    /// <summary>
    /// While dragging, the button follows the pointer at its current depth from Camera.main. The
    /// shape's UI-camera screen position is then tested against matchArea, and a message is
    /// broadcast only when the highlight flag disagrees with the result.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (isDragging)
        {
            float cameraZ = Camera.main.WorldToScreenPoint(transform.position).z;
            transform.position = Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y + dragOffsetY, cameraZ));
            Vector3 targetPos = UIControl.gUIControl.uiCamera.WorldToScreenPoint(mPoly.transform.position);
            if (IsInMatchArea(targetPos))
            {
                if (!uiBoard.isTargetPolyHighlight)
                {
                    // Neighbour greying is cleared before the target is reported found.
                    RevertRelativePoly();
                    Messenger.Broadcast(UIControl.GAME_FINDED_POLY, targetPoly);
                }
            }
            else
            {
                if (uiBoard.isTargetPolyHighlight)
                    Messenger.Broadcast(UIControl.GAME_MISS_POLY, targetPoly);
            }
        }
        else
            uiGame.mScrollRect.OnDrag(eventData);
    }
}

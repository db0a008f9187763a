/*
 * Builds a level's colour-by-number shapes from saved level data and runs the board view around
 * them: zoom-dependent display of numbers, strokes and gray fill, camera pan and zoom from touch
 * or mouse, hint focusing, the completion animation and a PNG snapshot. StartGame runs AddPolys,
 * which creates a UIPoly for each "colorId@path" entry, then calls the caller's callback and
 * broadcasts GAME_POLY_READY; OnGameReady then replays the finish animation for levels already
 * finished. Paint, find and miss events arrive through Messenger, and OnTargetPolyPainted saves
 * progress and uses CheckFinish to decide whether PlayFinishGame starts. The scaling flag stops
 * ScalePoly and ZoomPoly runs from overlapping, and delayNumberVisible keeps numbers hidden during
 * zoom animations until ActiveAllNumber shows them again. Pointer handlers mark a press,
 * FixedUpdate turns it into a pan or a zoom, and OnDrag pans only after that choice.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIBoard : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    /// <summary>
    /// Parent transform of every shape and of the match effect copy; Reset moves it back to the
    /// world origin.
    /// </summary>
    [SerializeField]
    private Transform mPolyListParent;

    /// <summary>
    /// Screen position of the press or of the last pan step; FixedUpdate measures the drag
    /// threshold from it, and OnDrag moves it after each step so every pan offset is incremental.
    /// </summary>
    private Vector2 mBeginTouchPosition = Vector2.zero;
    private Vector3 mMoveOffsetPosition = Vector3.zero;

    /// <summary>
    /// isPointDown spans OnPointerDown to OnPointerUp; FixedUpdate sets isMoving only while neither
    /// isMoving nor isScale is set, and both stay set until the pointer is released.
    /// </summary>
    private bool isPointDown = false;
    private bool isMoving = false;
    private bool isScale = false;
    /// <summary>
    /// True while a ScalePoly or ZoomPoly run is in progress; a call made meanwhile does nothing,
    /// and its callback does not run.
    /// </summary>
    private bool scaling = false;

    private Vector3 mScreenPosition;
    /// <summary>
    /// Finger spacing in pixels for the pinch; zero means no sample has been taken since the press.
    /// </summary>
    private float mLastDoubleTouchDistance;
    private float mNewDoubleTouchDistance;

    /// <summary>
    /// Clamp range for pinch and wheel zoom; AddPolys raises maxScale so that each shape's
    /// numberVisibleScale + 0.5 can be reached, e.g. a shape with 6 raises it to 6.5.
    /// </summary>
    private float maxScale = 5f;
    private float minScale = 1f;

    public List<UIPoly> polyList = new List<UIPoly>();

    /// <summary>
    /// Factor handed to UIPoly.Draw; ResetStatus sets it to 1, and ScalePoly and the drawing-mode
    /// centering change it.
    /// </summary>
    public float polyDrawFactor { get; private set; }
    //Targetpoly 被高亮
    public bool isTargetPolyHighlight { get; private set; }

    //保存进度的类
    public DataLevelSave polySaver { get; private set; }

    /// <summary>
    /// Zoom level tracked by this board; compared with numberShowScale to decide whether unpainted
    /// shapes show numbers and strokes, and applied through UIControl.ZoomCamera.
    /// </summary>
    public float cameraViewScale = 1f;

    //是否提示状态
    public bool isHintActive { get; private set; }

    //当前显示数字缩放的最大值
    public float numberShowScale { get; private set; }

    /// <summary>
    /// Zoom at or above which SetZoom is called with true; StartGameHint never zooms below it.
    /// </summary>
    public float minMatchScale = 2.5f;
    /// <summary>
    /// Outline copy shown by ShowMatchEffect; at most one exists because each new match destroys
    /// the previous copy.
    /// </summary>
    private UIPoly effectPoly;
    private Coroutine finishCoroutine;
    //操作过程中过终止闪烁的标识
    private bool dontPlayFinishAnim = false;
    /// <summary>
    /// While true, AutoPolyColor does not switch numbers on; zoom animations set it and clear it at
    /// the end before calling ActiveAllNumber.
    /// </summary>
    private bool delayNumberVisible = false;

    public GLLineRenderer glLineRenderer { get; private set; }

    #region MonoBehaviour函数
    void Awake()
    {
        // Subscriptions are made in Awake, so events raised before this object wakes are not seen.
        Messenger.AddListener<UIPoly>(UIControl.GAME_FINDED_POLY, OnTargetPolyFinded);
        Messenger.AddListener<UIPoly>(UIControl.GAME_MISS_POLY, OnTargetPolyMiss);
        Messenger.AddListener<UIPoly>(UIControl.GAME_PAINT_POLY, OnTargetPolyPainted);
        Messenger.AddListener(UIControl.GAME_POLY_READY,OnGameReady);
        // 1.2 is the zoom above which numbers and strokes of unpainted shapes are shown.
        numberShowScale = 1.2f;
        glLineRenderer = gameObject.GetComponent<GLLineRenderer>();
    }
    #endregion
    #region 游戏特效部分
    /// <summary>
    /// 开始游戏
    /// </summary>
    public void StartGame(Callback finishedCallback)
    {
        // Clears the flag StopFinishedAnim may have set, so the new level's finish fade can run.
        dontPlayFinishAnim = false;
        ResetStatus();
        // The callback runs only after AddPolys has built all shapes and, for unfinished levels,
        // after the bottom strip has been shown.
        StartCoroutine(AddPolys(finishedCallback));
    }

    /// <summary>
    /// Resets draw factor, hint and gesture state without touching shapes or the camera; StartGame
    /// and Reset both call it.
    /// </summary>
    public void ResetStatus() {
        polyDrawFactor = 1;
        isHintActive = false;
        isTargetPolyHighlight = false;

        isPointDown = false;
        isMoving = false;
        isScale = false;
        scaling = false;

        mLastDoubleTouchDistance = 0;
        mNewDoubleTouchDistance = 0;
    }
    /// <summary>
    ///复位以备切换关卡 
    /// </summary>
    public void Reset()
    {
        mPolyListParent.position = Vector3.zero;
        cameraViewScale = 1f;
        ResetStatus();

        // Every shape object is destroyed before the list is emptied; the match effect copy is not
        // in polyList and is left alone.
        foreach (UIPoly p in polyList) {
            Destroy(p.gameObject);
        }
        polyList.Clear();
    }

    public List<UIPoly> GetPolyList() {
        return polyList;
    }
    /// <summary>
    /// 加载
    /// </summary>
    /// <returns></returns>
    IEnumerator AddPolys(Callback finishedCallback)
    {
        Debug.Log("polyart:[time] begin add polys" + Time.deltaTime);
        polySaver = UIControl.gUIControl.mCurrentDataLevel;
        PolyData poly = polySaver.levelData;
        // One frame passes before any shape is created.
        yield return null;
        for (int i = 0; i < poly.path.Count; i++) {
            // Each path entry is "colorId@path" and the colour table holds hex digits without '#'.
            // Unknown ids are logged and skipped, and colours that fail to parse are skipped
            // without a log. Indices are i+1, so they are 1-based positions in the path list and
            // gaps stay where entries were skipped.
            string[] temp = poly.path[i].Split('@');
            string colorId = temp[0];
            string path = temp[1];
            if (poly.color.ContainsKey(colorId)) {
                Color color;
                if (ColorUtility.TryParseHtmlString("#" + poly.color[colorId], out color)) {
                    UIPoly p = UIPoly.Create(mPolyListParent, path, color, i+1, true, true);
                    polyList.Add(p);
                    p.Draw(polyDrawFactor,true);
                    // Shapes not yet painted in the save start gray; with strokes and numbers off
                    // the board starts in the scale-1 look.
                    if (!polySaver.isPainted(p.index)) {
                        p.ToGray();
                    }
                    p.ActiveStroke(false);
                    p.ActiveNumber(false);
                    maxScale = Mathf.Max(maxScale, p.numberVisibleScale + 0.5f);
                }

            }else
            {
                Debug.Log("polyart: invaild colorId =" + colorId);
            }
        }
        Debug.Log("polyart: max scale=" + maxScale);
        // Finished levels skip the bottom strip; the ready broadcast follows the callback and
        // triggers OnGameReady.
        if (!UIControl.gUIControl.IsLevelFinished()) {
            yield return StartCoroutine(UIControl.gUIControl.uiGame.ShowBottomPoly(polyList));
        }
        finishedCallback();
        Messenger.Broadcast(UIControl.GAME_POLY_READY);
    }

    /// <summary>
    /// Affects only unpainted shapes and only while zoom is above numberShowScale; below it this
    /// call changes nothing, whether showing or hiding.
    /// </summary>
    public void ActiveAllNumber(bool isShow = true) {
        foreach (UIPoly p in polyList) {
            if (!polySaver.isPainted(p.index) && cameraViewScale > numberShowScale) {
                p.ActiveNumber(isShow);
            }
        }
    }
    /// <summary>
    /// 按比例缩放编号形状
    /// </summary>
    /// <param name="scale"></param>
    /// <param name="onlyColor"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public IEnumerator ScalePoly(float scale, bool onlyColor = false, Callback callback =null)
    {
        // Full mode sorts unpainted shapes into bands: at 1.5 or more the mesh hides and the
        // number shows; between 1 and 1.5 the mesh stays with partial gray (1.5 - scale) * 2, e.g.
        // 1.25 gives 0.5, and the number shows only above numberShowScale; at 1 or less strokes go
        // off and gray is full. onlyColor mode hides numbers and strokes and grays unpainted
        // shapes.
        if (!scaling) {
            scaling = true;
            this.polyDrawFactor = scale;
            foreach (UIPoly p in polyList)
            {
                p.Draw(scale,true);
                if (onlyColor)
                {
                    p.ActiveNumber(false);
                    p.ActiveStroke(false);
                    if (!polySaver.isPainted(p.index))
                    {
                        p.ToGray();
                    }
                }
                else
                {
                    p.ActiveMesh(true);
                    p.ActiveNumber(false);
                    if (polySaver.isPainted(p.index)){
                        p.ActiveStroke(false);
                    }else{
                        p.ActiveStroke(true);
                        if (scale >= 1.5f)
                        {
                            p.ActiveMesh(false);
                            p.ActiveNumber();
                        }
                        else if(scale>1)
                        {
                            if (scale > numberShowScale) {
                                p.ActiveNumber();
                            }
                            p.ToGray((1.5f - scale) * 2);
                        }
                        else
                        {
                            p.ActiveStroke(false);
                            p.ToGray();
                        }
                    }
                }
            }
            // One frame passes before scaling clears and the callback runs.
            yield return null;
            scaling = false;
            if (callback != null)
            {
                callback();
            }
        }
    }
    /// <summary>
    /// 缩放当前视场
    /// </summary>
    /// <param name="scale"></param>
    /// <param name="onlyColor"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public IEnumerator ZoomPoly(float scale,float duration = 0.2f, bool onlyColor = false, Callback callback = null)
    {
        // SetZoom and delayNumberVisible are set before the scaling check, so they apply even when
        // the call is ignored.
        UIControl.gUIControl.uiGame.SetZoom(scale >= minMatchScale);
        delayNumberVisible = true;
        if (!scaling) {
            scaling = true;
            float startScale = cameraViewScale;
            float endScale = scale;
            float totalTime = duration;
            float deltaTime = 0;
            while (deltaTime < totalTime) {
                // Each step moves cameraViewScale toward the target by the elapsed fraction of the
                // gap that is still left, e.g. from 1 toward 3 at half time it moves halfway from
                // its current value; after the loop the camera is zoomed exactly to the target.
                cameraViewScale = (scale - cameraViewScale) * (deltaTime / totalTime) + cameraViewScale;
                UIControl.gUIControl.ZoomCamera(cameraViewScale);
                // Shape states are computed for the target scale, not the intermediate one, so
                // shapes take their final look from the first step; SetPolyStatus also paces the
                // loop to one frame per step.
                yield return StartCoroutine(SetPolyStatus(scale,onlyColor));
                deltaTime += Time.deltaTime;
            }
            UIControl.gUIControl.ZoomCamera(scale);
            scaling = false;
            yield return null;
            delayNumberVisible = false;
            ActiveAllNumber(true);
            if (callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// Uses a single threshold: unpainted shapes at or above numberShowScale lose their mesh and
    /// get a stroke, and a number unless delayNumberVisible is set; below it the stroke is removed.
    /// Painted shapes only lose their stroke.
    /// </summary>
    public void AutoPolyColor(UIPoly poly, float scale, bool onlyColor = false) 
    {
        if (onlyColor)
        {
            poly.ActiveNumber(false);
            poly.ActiveStroke(false);
            if (!polySaver.isPainted(poly.index))
            {
                poly.ToGray();
            }
        }
        else
        {
            poly.ActiveMesh(true);
            poly.ActiveNumber(false);
            if (polySaver.isPainted(poly.index))
            {
                poly.ActiveStroke(false);
            }
            else if (scale >= numberShowScale)
            {
                poly.ActiveMesh(false);
                poly.ActiveStroke(true);
                if (!delayNumberVisible)
                {
                    poly.ActiveNumber();
                }
            }
            else
            {
                poly.ActiveStroke(false);
            }
        }
    }

    /// <summary>
    /// 按照当前缩放比例重设形状颜色属性
    /// </summary>
    /// <param name="scale"></param>
    /// <param name="onlyColor"></param>
    public void DoSetPolyStatus(float scale, bool onlyColor =false) {
        // Applies AutoPolyColor to every shape in one call, without waiting.
        foreach (UIPoly p in polyList){
            AutoPolyColor(p, scale, onlyColor);
        }
    }

    /// <summary>
    /// Coroutine form that applies the states and then waits one frame, used to pace animation
    /// loops.
    /// </summary>
    IEnumerator SetPolyStatus(float scale, bool onlyColor = false) {
        DoSetPolyStatus(scale, onlyColor);
        yield return null;
    }

    /// <summary>
    /// 检查是否完成
    /// </summary>
    /// <returns></returns>
    private bool CheckFinish()
    {
        // Finished when no save entry is NONE or WRONG; an empty status map therefore counts as
        // finished.
        bool isFinish = true;
        if (polySaver.polys.ContainsValue(DataLevelSave.polyStatus.NONE) || polySaver.polys.ContainsValue(DataLevelSave.polyStatus.WRONG))
        {
            isFinish = false;
        }
        return isFinish;
    }

    /// <summary>
    /// 提示
    /// </summary>
    /// <param name="poly"></param>
    public void TryHint(UIPoly poly)
    {
        // Does nothing without a shape or with no hints left; the count drops by one only after
        // the centering and blink coroutines have started, and the use is logged with the level
        // file name.
        int count = Singleton<ItemsManager>.Instance.hint.getCount();
        if (poly == null || count <= 0)
        {
            return;
        }
        isHintActive = true;
        StartCoroutine(CenterPoly(poly, 0.2f,true));
        StartCoroutine(poly.ShowBlinkColor());
        Singleton<ItemsManager>.Instance.hint.ReduceCount(1);
        Singleton<AdSdk>.Instance.UmengOnEvent("hint_use", UIControl.gUIControl.mCurrentDataLevel.fileName);
    }

    /// <summary>
    /// 开始游戏的提示
    /// </summary>
    /// <param name="poly"></param>
    /// <returns></returns>
    public IEnumerator StartGameHint(UIPoly poly, bool hasBlink = true) {
        delayNumberVisible = true;
        // Target zoom is at least minMatchScale; the camera moves to the shape centre at the depth
        // GetCameraDistanceByScale gives for that zoom.
        float scale = Mathf.Max(poly.numberVisibleScale, minMatchScale);
        UIControl.gUIControl.uiGame.SetZoom(scale >= minMatchScale);
        Transform cam = UIControl.gUIControl.gameCamera.transform;
        Vector3 position = cam.position;
        Vector3 center = poly.GetCenterPosition();
        Vector3 endPos = new Vector3(center.x, center.y, UIControl.gUIControl.GetCameraDistanceByScale(scale));
        float totalTime = 0.3f;
        float deltaTime = 0;
        while (deltaTime < totalTime) {
            Vector3 curPos = Vector3.Lerp(position, endPos, deltaTime / totalTime);
            cam.position = curPos;
            // Zoom and shape states ramp linearly from 0 to the target over 0.3 seconds, e.g.
            // target 2.5 at half time gives 1.25, already above numberShowScale so strokes appear.
            this.cameraViewScale = scale * deltaTime / totalTime;
            yield return StartCoroutine(SetPolyStatus(scale * deltaTime / totalTime));
            deltaTime += Time.deltaTime;
        }
        cam.position = endPos;
        this.cameraViewScale = scale;
        UIControl.gUIControl.ZoomCamera(scale);
        yield return null;
        // Numbers are released only after the camera has snapped to its end and one more frame has
        // passed, then listeners hear GAME_HINT_SCALE_END.
        delayNumberVisible = false;
        ActiveAllNumber(true);
        Messenger.Broadcast(UIControl.GAME_HINT_SCALE_END);
        if (hasBlink)
        {
            isHintActive = true;
            StartCoroutine(poly.ShowBlinkColor());
        }
    }

    /// <summary>
    /// 停止提示
    /// </summary>
    public void StopHint()
    {
        isHintActive = false;
    }

    /// <summary>
    /// 游戏完成方法
    /// </summary>
    /// <param name="isFirst"></param>
    /// <returns></returns>
    public IEnumerator PlayFinishGame(bool isFirst = false) {
        // Plays the sound, hides tools, returns the camera to the full view at zoom 1 and waits
        // half a second; the one-by-one paint starts from the rate dialog's callback when that
        // dialog is shown, otherwise at once.
        Singleton<AudioSourcePool>.Instance.PlaySound(UIControl.SOUND_FINISHED);
        UIControl.gUIControl.uiGame.HideTools();
        yield return StartCoroutine(CenterPolyParent());

        yield return new WaitForSeconds(0.5f);

        if (Singleton<RateController>.Instance.IsShowRate()) {
            UIControl.gUIControl.ShowRate(() =>
            {
                StartCoroutine(PaintOneByOne());
            });
        }
        else
        {
            StartCoroutine(PaintOneByOne());
        }

    }


    /// <summary>
    /// 手动点击领取大奖关闭优先选择的时候也要主动停止闪烁
    /// </summary>
    public void StopFinishedAnim() {
        // Stops the stored finish coroutine and sets dontPlayFinishAnim, which makes each running
        // ShowPolyColor loop end on its next check; every shape is then snapped to its own colour
        // without a stroke.
        if (finishCoroutine != null) {
            StopCoroutine(finishCoroutine);
        }
        dontPlayFinishAnim = true;
        foreach (UIPoly p in polyList) {
            p.ChangeColor(p.svgColor);
            p.ActiveStroke(false);
        }
    }

    /// <summary>
    /// 显示目标形状使用缩放动作，属于关联Drawing模式
    /// </summary>
    /// <param name="poly"></param>
    /// <returns></returns>
    IEnumerator CenterPolyUseDrawing(UIPoly poly)
    {
        // Redraws shapes at factor 2, broadcasting GAME_HINT_SCALE_END when done, then slides the
        // parent by (0, 100) minus the shape centre over 0.2 seconds, one fixed update per step.
        polyDrawFactor = 2f;
        yield return StartCoroutine(ScalePoly(polyDrawFactor,false,()=> {
                Messenger.Broadcast(UIControl.GAME_HINT_SCALE_END);
            }));
        Vector3 position = mPolyListParent.position;
        Vector3 endPos = poly.GetCenterPosition();
        Vector3 centerPos = new Vector3(0, 100, position.z);
        float totalTime = 0.2f;
        float deltaTime = 0;
        while (deltaTime < totalTime)
        {
            Vector3 curPos = position + (centerPos - endPos) * (deltaTime / totalTime);
            mPolyListParent.position = curPos;
            yield return new WaitForFixedUpdate();
            deltaTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// 显示目标形状使用相机功能方式
    /// </summary>
    /// <param name="poly"></param>
    /// <returns></returns>
    public IEnumerator CenterPoly(UIPoly poly, float duration= 0.2f, bool callByHint = true)
    {
        // Zoom target is numberVisibleScale + 0.2 but at least 2; ZoomPoly runs alongside and is
        // not awaited.
        float scale = Mathf.Max(poly.numberVisibleScale + 0.2f, 2f);
        StartCoroutine(ZoomPoly(scale, duration));
        Transform cam = UIControl.gUIControl.gameCamera.transform;
        Vector3 position = cam.position;
        Vector3 center = poly.GetCenterPosition();
        // The camera ends 200 / scale units below the shape centre, e.g. 50 units at zoom 4,
        // keeping its depth.
        Vector3 endPos = new Vector3(center.x, center.y - 200f / scale, position.z);
        float totalTime = duration;
        float deltaTime = 0;
        while (deltaTime < totalTime)
        {
            // Depth is restored each step so only x and y are interpolated.
            endPos.z = position.z;
            Vector3 curPos = position + (endPos - position) * (deltaTime / totalTime);
            cam.position = curPos;
            yield return new WaitForFixedUpdate();
            deltaTime += Time.deltaTime;
        }
        // After the loop the camera snaps to the end point and the zoom is applied directly.
        cam.position = endPos;
        UIControl.gUIControl.ZoomCamera(scale);
        if (callByHint)
        {
            Messenger.Broadcast(UIControl.GAME_HINT_SCALE_END);
        }
    }
    /// <summary>
    /// 相机方式返回彩绘模式
    /// </summary>
    /// <param name="scale"></param>
    /// <returns></returns>
    public IEnumerator CenterPolyParent(float scale = 1)
    {
        Transform cam = UIControl.gUIControl.gameCamera.transform;
        Vector3 position = cam.position;
        // Returns the camera to (0, 0, originFocalDist) over 0.4 seconds while a ZoomPoly to the
        // given scale runs with the same duration.
        Vector3 endPos = new Vector3(0, 0, UIControl.gUIControl.originFocalDist);
        float totalTime = 0.4f;
        float deltaTime = 0;
        StartCoroutine(ZoomPoly(scale, totalTime));
        while (deltaTime < totalTime)
        {
            Vector3 curPos = position + (endPos - position) * (deltaTime / totalTime);
            cam.position = curPos;
            yield return new WaitForFixedUpdate();
            deltaTime += Time.deltaTime;
        }
        yield return null;
        cam.position = endPos;
    }
    /// <summary>
    /// 使用Drawing方式彩绘
    /// </summary>
    /// <returns></returns>
    public IEnumerator CenterPolyParentUseDrawing()
    {
        // Slides the shape parent back to the origin over 0.2 seconds; while the draw factor is
        // not 1 each step also redraws through ScalePoly, otherwise it waits a fixed update.
        Vector3 position = mPolyListParent.position;
        Vector3 endPos = Vector3.zero;
        float scale = this.polyDrawFactor;
        float endScale = 1f;
        float totalTime = 0.2f;
        float deltaTime = 0;
        while (deltaTime < totalTime)
        {
            Vector3 curPos = position + (endPos - position) * (deltaTime / totalTime);
            mPolyListParent.position = curPos;
            if (this.polyDrawFactor != 1) {
                polyDrawFactor = scale * (deltaTime / totalTime) + endScale;
                yield return StartCoroutine(ScalePoly(polyDrawFactor));
            }
            else{
                yield return new WaitForFixedUpdate();
            }
            deltaTime += Time.deltaTime;
        }
        yield return null;
        mPolyListParent.position = endPos;
    }

    /// <summary>
    /// Every shape first shows only its outline, then the fades start in list order.
    /// </summary>
    private IEnumerator PaintOneByOne() {
        foreach(UIPoly item in polyList) {
            item.ActiveMesh(false);
            item.ActiveStroke(true);
        }

        //large count divides into some group
        int step = Mathf.CeilToInt(polyList.Count / 60) + 1;
        for (int i = 0; i < polyList.Count; i++) {
            StartCoroutine(ShowPolyColor(polyList[i]));
            if (i % step == 0) {
                yield return new WaitForSeconds(0.1f);
            }
        }
        // Broadcast right after the last fade starts, not after the fades end.
        Messenger.Broadcast(UIControl.GAME_FINISH_ANIM_END);
    }

    /// <summary>
    /// Fades from white to the shape colour over 0.5 seconds, starting at 0.1 so the first frame is
    /// already 20 percent in; each step waits for end of frame.
    /// </summary>
    private IEnumerator ShowPolyColor(UIPoly poly) {
        Color startColor = Color.white;
        Color endColor = poly.svgColor;
        float totalTime = 0.5f;
        float deltaTime = 0.1f;
        poly.ActiveStroke(false);
        while (deltaTime < totalTime && !dontPlayFinishAnim)
        {
            Color curColor = Color.Lerp(startColor, endColor, deltaTime / totalTime);

            poly.ChangeColor(curColor);
            yield return new WaitForEndOfFrame();
            deltaTime += Time.deltaTime;
        }
        yield return null;
        // The final colour is set even when the loop ended early because dontPlayFinishAnim was
        // set.
        poly.ChangeColor(poly.svgColor);

    }
    #endregion

    #region view截图，截图分享
    public IEnumerator TakeScreenshot(Callback callback =null) {
        // Stops a running finish animation, resets the camera to the full view at zoom 1 and
        // switches to colour-only display; waiting for end of frame lets these changes render
        // before capture.
        if (UIControl.gUIControl.IsLevelFinished()) {
            StopFinishedAnim();
        }
        yield return new WaitForEndOfFrame();
        ActiveAllNumber(false);
        Camera cam = UIControl.gUIControl.gameCamera;
        cam.transform.position = new Vector3(0, 0, UIControl.gUIControl.originFocalDist);
        UIControl.gUIControl.ZoomCamera(1);
        DoSetPolyStatus(1,true);
        yield return new WaitForEndOfFrame();
        int size = 512;
        string fileRoot = Application.persistentDataPath;
        string fileName = "U" + polySaver.fileName;
        string localSavePath = fileRoot + "/" + fileName + ".png";
        // The camera renders into a 720 x 1280 texture and a 512 square is read starting at x =
        // 360 - 256 = 104 and y = 452 in the texture's pixel space; the PNG "U" + file name goes
        // to persistentDataPath, replacing any file of that name.
        RenderTexture rt = new RenderTexture(720, 1280, 24);
        cam.targetTexture = rt;
        cam.backgroundColor = Color.white;
        Texture2D screenShot = new Texture2D(size, size, TextureFormat.RGBA32, false);
        cam.Render();
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(720 / 2 - size / 2, 452, size, size), 0, 0);
        // Camera target and active render texture are cleared before both textures are destroyed;
        // the white background stays on the camera.
        cam.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);
        byte[] bytes = screenShot.EncodeToPNG();
        Destroy(screenShot);
        File.WriteAllBytes(localSavePath, bytes);
        if (callback != null)
        {
            callback();
        }
    }
    #endregion
    #region 事件

    private void DestroyEffectPoly() {
        if(effectPoly != null) {
            Destroy(effectPoly.gameObject);
            effectPoly = null;
        }
    }
    /// <summary>
    /// Plain Euclidean distance between two screen points.
    /// </summary>
    float GetVector2Distance(Vector2 one, Vector2 two) {
        return Mathf.Sqrt((Mathf.Pow(two.x - one.x, 2f) + Mathf.Pow(two.y - one.y, 2f)));
    }

    /// <summary>
    /// 支持单点，滚轮，双指放缩
    /// </summary>
    /// 
    void FixedUpdate()
    {
        // Gestures are handled only while a press is held and the level is not finished.
        if (!isPointDown || UIControl.gUIControl.IsLevelFinished()) {
            return;
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            // One finger becomes a pan once it moves Screen.width / 50 from the press, e.g. 21.6
            // pixels on a 1080-wide screen.
            if (Input.touchCount == 1 && !isMoving && !isScale)
            {
                if (GetVector2Distance(mBeginTouchPosition, Input.GetTouch(0).position) >= Screen.width / 50f)
                {
                    isMoving = true;
                }
            }
            else if (Input.touchCount > 1)
            {
                // The zoom event is logged once per press, because isScale stays set until
                // release.
                if (!isScale)
                {
                    Singleton<AdSdk>.Instance.UmengOnEvent("item_zoom", UIControl.gUIControl.mCurrentDataLevel.fileName);
                }
                isScale = true;
                StopHint();
                mNewDoubleTouchDistance = GetVector2Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                if(mLastDoubleTouchDistance == 0)//解决每次点第一下会解决放大的问题
                {
                    mLastDoubleTouchDistance = mNewDoubleTouchDistance;
                }
                // Changes under Screen.width / 80 are ignored, 13.5 pixels at width 1080; the zoom
                // step is the change over width times 7, so widening by 108 pixels adds 0.7,
                // clamped to minScale..maxScale.
                if (Mathf.Abs(mNewDoubleTouchDistance - mLastDoubleTouchDistance) >= Screen.width / 80f)
                {
                    float factor = (mNewDoubleTouchDistance - mLastDoubleTouchDistance) / Screen.width * 7;
                    lastViewScale = cameraViewScale;
                    cameraViewScale = Mathf.Max(Mathf.Min(cameraViewScale + factor, maxScale),minScale);
                    UIControl.gUIControl.ZoomCamera(cameraViewScale);
                    // Shape states are recomputed only when zoom crosses numberShowScale in either
                    // direction, e.g. 1.1 to 1.3; steps that stay on one side leave the shapes as
                    // they are.
                    if ((lastViewScale > numberShowScale && numberShowScale > cameraViewScale) || (lastViewScale < numberShowScale && numberShowScale < cameraViewScale))
                    {
                        DoSetPolyStatus(cameraViewScale);
                    }
                    lastViewScale = cameraViewScale;

                    mLastDoubleTouchDistance = mNewDoubleTouchDistance;
                }
            }
        }
        else
        {
            // On other platforms the wheel zooms only while the left button is held, adding the
            // raw axis value to the zoom.
            if (Input.GetMouseButton(0))
            {
                if (Input.GetAxis("Mouse ScrollWheel") != 0)
                {
                    isScale = true;
                    StopHint();
                    if (Mathf.Abs(Input.GetAxis("Mouse ScrollWheel") * 100) > 0)
                    {
                        float factor = Input.GetAxis("Mouse ScrollWheel");
                        lastViewScale = cameraViewScale;
                        cameraViewScale = Mathf.Max(Mathf.Min(cameraViewScale + factor, maxScale), minScale);

                        UIControl.gUIControl.ZoomCamera(cameraViewScale);
                        if ((lastViewScale > numberShowScale && numberShowScale > cameraViewScale) || (lastViewScale < numberShowScale && numberShowScale < cameraViewScale))
                        {
                            DoSetPolyStatus(cameraViewScale);
                        }
                        lastViewScale = cameraViewScale;
                    }
                }
                else if ( !isMoving && !isScale && GetVector2Distance(mBeginTouchPosition ,Input.mousePosition) >= Screen.width / 80f)
                {
                    isMoving = true;

                }
            }
        }
    }

    /// <summary>
    /// Zoom before the latest pinch or wheel step, used only for the threshold crossing test.
    /// </summary>
    private float lastViewScale;
    public void OnTargetPolyFinded(UIPoly poly) {
        // Moving the shape to the last sibling draws it above the other shapes.
        isTargetPolyHighlight = true;
        poly.ActiveHighlight(true);
        poly.transform.SetAsLastSibling();
    }

    public void OnTargetPolyMiss(UIPoly poly) {
        isTargetPolyHighlight = false;
        // Restores the look the current zoom calls for.
        AutoPolyColor(poly, cameraViewScale);
    }

    /// <summary>
    /// view应用部分完成编号的校色,保存结果，以及完成后的动画
    /// </summary>
    /// <param name="poly"></param>
    public void OnTargetPolyPainted(UIPoly poly) {
        // The shape is coloured and marked RIGHT, and the save is written before CheckFinish, so
        // the shape just painted counts toward completion.
        poly.ChangeColor(poly.svgColor);
        poly.ActiveNumber(false);
        poly.ActiveStroke(false);
        ShowMatchEffect(poly);
        isTargetPolyHighlight = false;
        polySaver.polys[poly.index] = DataLevelSave.polyStatus.RIGHT;
        Singleton<DataLevel>.Instance.SaveLevel(polySaver.fileName, polySaver);
        if (CheckFinish()) {
            Singleton<DataLevel>.Instance.SetFinishedLevel(polySaver.fileName, true);
            Singleton<AdSdk>.Instance.UmengOnEvent("picture_complete", polySaver.fileName);
            finishCoroutine = StartCoroutine(PlayFinishGame(true));
            Messenger.Broadcast(UIControl.GAME_FINISHED);
        }
        else {
            // Unfinished levels record the remaining count for statistics and restart the hint
            // wait timer.
            float currentRestPoly = UIControl.gUIControl.uiGame.GetRestPoly();
            Singleton<DataStatistics>.Instance.SetRestPoly(UIControl.gUIControl.mCurrentDataLevel.fileName, currentRestPoly);
            UIControl.gUIControl.uiGame.ResetHintTipsWaitTime(false);
        }
    }

    private void ShowMatchEffect(UIPoly poly) {
        Singleton<AudioSourcePool>.Instance.PlaySound(UIControl.SOUND_MATCH);
        poly.ActiveNumber(false);
        DestroyEffectPoly();
        // The effect copy uses the same path, colour and index but is not added to polyList; a
        // line width of 3 / cameraViewScale keeps the outline about equally thick on screen, e.g.
        // 1.5 at zoom 2.
        effectPoly = UIPoly.Create(mPolyListParent.transform, poly.stringPath, poly.svgColor, poly.index, false, false);
        effectPoly.Draw(1, true);
        effectPoly.ActiveMesh(false);
        effectPoly.ActiveNumber(false);
        effectPoly.ActiveStroke(true);
        effectPoly.ChangeLine(effectPoly.svgColor, 3 / cameraViewScale, -1);
        effectPoly.ActiveEffect();
        effectPoly.transform.position = poly.transform.position;
        // DoWaitFor destroys the current effect copy two seconds later.
        StartCoroutine(DoWaitFor(2f, delegate ()
        {
            DestroyEffectPoly();
        }));
    }


    /// <summary>
    /// 自动完成游戏
    /// </summary>
    public void AutoComplete()
    {
        // Marks every shape RIGHT without paint events, saves, flags the level finished and starts
        // the finish animation.
        StopHint();
        foreach (UIPoly p in polyList)
        {
            polySaver.polys[p.index] = DataLevelSave.polyStatus.RIGHT;
        }
        Singleton<DataLevel>.Instance.SaveLevel(polySaver.fileName, polySaver);
        Singleton<DataLevel>.Instance.SetFinishedLevel(polySaver.fileName, true);
        finishCoroutine = StartCoroutine(PlayFinishGame(true));
        Messenger.Broadcast(UIControl.GAME_FINISHED);
    }

    /// <summary>
    /// view加载完成允许播完成动画
    /// </summary>
    public void OnGameReady()
    {
        // Runs after loading, so a finished level replays its completion sequence when opened.
        if (UIControl.gUIControl.IsLevelFinished())
        {
            finishCoroutine = StartCoroutine(PlayFinishGame(false));
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A second press while one is active is ignored, so a pinch's second finger does not reset
        // the press position.
        if(isPointDown)
        {
            return;
        }
        isPointDown = true;
        mBeginTouchPosition = eventData.position;
        isMoving = false;
        isScale = false;
        mLastDoubleTouchDistance = 0;
        mNewDoubleTouchDistance = 0;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!isPointDown)
        {
            return;
        }
        // Clears the gesture; pinch distances are reset on the next press.
        isScale = false;
        isMoving = false;
        isPointDown = false;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Pans only after FixedUpdate has chosen a pan; the offset is the world-space difference
        // between the current and the previous pointer positions, using Camera.main.
        if (isMoving)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                Vector3 moveOffsetPosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position) - Camera.main.ScreenToWorldPoint(mBeginTouchPosition);
                UIControl.gUIControl.MoveCamera(moveOffsetPosition);
                mBeginTouchPosition = Input.GetTouch(0).position;
            }
            else {
                Vector3 moveOffsetPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition) - Camera.main.ScreenToWorldPoint(mBeginTouchPosition);
                UIControl.gUIControl.MoveCamera(moveOffsetPosition);
                mBeginTouchPosition = Input.mousePosition;
            }
            UIControl.gUIControl.uiGame.SetZoom(true);
        }
    }
    #endregion



    /// <summary>
    /// Waits the given seconds and then runs the callback when one is given.
    /// </summary>
    public IEnumerator DoWaitFor(float time, Callback cb) {
        yield return new WaitForSeconds(time);
        if (cb != null) {
            cb();
        }
    }

}

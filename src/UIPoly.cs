/*
 * Builds a colorable polygon region from a path string made of a leading command character
 * followed by "x,y" points separated by 'L'. Create instantiates the prefab, sets the color, index
 * and options, then runs ParsePath and ResetPosition. ParsePath turns every point into an offset
 * from the first point, scaled by drawFactor, and passes these lists in a fixed order to the
 * outline, the centroid and number sizing, and the bounding-box layout. Draw fills the mesh from
 * the rebuilt path and re-parses when the factor changes. The other methods recolor, gray,
 * highlight, blink, scale and animate the shape, reading shared state through
 * UIControl.gUIControl.
 */
using System.Collections;
using System.Collections.Generic;
using SVGMeshUnity;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIPoly : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    /// <summary>
    /// Assigned only in Create; Draw clears and refills it from svgPath before each Mesh.Fill.
    /// </summary>
    private SVGData SVG;

    [SerializeField]
    private SVGMesh Mesh; // Draw SVG

    [SerializeField]
    private RectTransform mRect; // Parent

    [SerializeField]
    private RectTransform mShape; // Shape Border

    [SerializeField]
    private LineRenderer Stroke; // Border

    [SerializeField]
    private TextMesh mText; // Number

    [SerializeField]
    private Transform mTrigger; // Checking Data

    [SerializeField]
    private GameObject mEffect;

    [SerializeField]
    private Animation mAnim;

    /// <summary>
    /// Starts with "L0,0" for the first point, then holds each later point minus defaultPos, and
    /// ends with "Z".
    /// </summary>
    public string svgPath { get; private set; } // Processed Polygon
    public Color svgColor { get; private set; } // Original Arean Color
    public Color grayColor { get; private set; }

    public string stringPath { get; private set; } // Orignial Polygon Path
    /// <summary>
    /// The first path point multiplied by drawFactor; every other stored coordinate is relative to
    /// it.
    /// </summary>
    public Vector2 defaultPos { get; private set; } // Original Left-top Position
    /// <summary>
    /// Shown as the number text and used as the key for this shape in the shared GL line renderer.
    /// </summary>
    public int index { get; private set; } // Index of Area - 1;

    /// <summary>
    /// Holds the negated centroid of the relative points (see SetCenterOfPolygon); SetSize and
    /// SetVisibleFactor flip the sign back.
    /// </summary>
    public Vector2 centerPos { get; private set; } // Center Position
    public float drawFactor { get; private set; } // Draw Factor

    public int block { get; set; }

    public bool noNumber { get; private set; }
    public float numberVisibleScale { get; private set; }
    /// <summary>
    /// Signed value whose sign follows the point winding; the 10x10 square traced in
    /// SetCenterOfPolygon gives -100.
    /// </summary>
    public float svgArea { get; private set; }

    public bool isDark { get; private set; }

    /// <summary>
    /// Board-space outline kept so ActiveStrokeWithGL can add it again after a removal.
    /// </summary>
    private Vector2[] glPoints;
    /// <summary>
    /// Set by the first Draw that keeps the same factor; later Draw calls with an unchanged factor
    /// return early.
    /// </summary>
    private bool isInit;

    private GLLineRenderer glLine;
    private const float DEFAULT_LINE_WIDTH = 0.5f;
    private const float DEFAULT_FONT_SIZE = 300f;

    [SerializeField]
    private float effectBorderWidthFactor = 8f;

    private bool useGLLine = true;

    private float numberSizeMin = 20f;
    private float numberSizeMax = 200f;

    public static UIPoly Create(Transform parent, string path, Color color, int index, bool hasNumber = true, bool useGL = true)
    {
        GameObject o = Instantiate(Resources.Load("Prefabs/UIPoly")) as GameObject;
        o.transform.SetParent(parent);
        o.transform.localPosition = Vector3.zero;
        o.transform.localScale = Vector3.one;

        UIPoly UIPolygon = o.GetComponent<UIPoly>();
        UIPolygon.SVG = new SVGData();
        UIPolygon.svgColor = color;
        UIPolygon.index = index;
        UIPolygon.stringPath = path;
        UIPolygon.isDark = UIPolygon.IsDarkColor();
        UIPolygon.drawFactor = 1f;
        UIPolygon.numberVisibleScale = 1.2f;
        UIPolygon.noNumber = !hasNumber;
        UIPolygon.useGLLine = useGL;

        UIPolygon.glLine = UIControl.gUIControl.uiBoard.glLineRenderer;

        UIPolygon.ParsePath();
        UIPolygon.ResetPosition();

        return UIPolygon;
    }

    /// <summary>
    /// 주어진 path를 파싱한다.
    /// </summary>
    private void ParsePath()
    {
        // Substring(1) drops the leading character, so "M10,20L30,20" splits into "10,20" and
        // "30,20"; parsing uses the invariant culture, so '.' is always the decimal separator.
        string[] oPath = stringPath.Substring(1).Split('L');

        List<float> coorsX = new List<float>();
        List<float> coorsY = new List<float>();

        // The first point relative to itself is (0,0), which matches the "L0,0" that starts
        // svgPath.
        coorsX.Add(0);
        coorsY.Add(0);
        svgPath = "L0,0";

        for(int i = 0; i < oPath.Length; i++)
        {
            string[] oCoor = oPath[i].Split(',');

            float pointX = float.Parse(oCoor[0], System.Globalization.CultureInfo.InvariantCulture) * this.drawFactor;
            float pointY = float.Parse(oCoor[1], System.Globalization.CultureInfo.InvariantCulture) * this.drawFactor;

            // With drawFactor 2, "M10,20L30,20" gives defaultPos (20,40), and the next point
            // (60,40) is stored as (40,0).
            if(i == 0)
            {
                this.defaultPos = new Vector2(pointX, pointY);
                continue;
            }

            svgPath += "L" + (pointX - this.defaultPos.x).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + (pointY - this.defaultPos.y).ToString(System.Globalization.CultureInfo.InvariantCulture);
            coorsX.Add(pointX - this.defaultPos.x);
            coorsY.Add(pointY - this.defaultPos.y);
        }

        svgPath += "Z";

        // ShowStroke and SetCenterOfPolygon copy the lists in point order, and SetSize sorts them
        // in place, so SetSize has to run last.
        ShowStroke(coorsX, coorsY, useGLLine);
        SetCenterOfPolygon(coorsX, coorsY);

        if (!noNumber)
            ActiveNumber();
        SetSize(coorsX, coorsY);
    }

    /// <summary>
    /// Polygon 크기를 조정한다.
    /// </summary>
    /// <param name="coorsX">Polygon의 x 좌표값 리스트</param>
    /// <param name="coorsY">Polygon의 y 좌표값 리스트</param>
    private void SetSize(List<float> coorsX, List<float> coorsY)
    {
        // Sorting breaks the x/y pairing of the points; only the extremes are read after this.
        coorsX.Sort();
        coorsY.Sort();

        float minX = coorsX[0];
        float maxX = coorsX[coorsX.Count - 1];
        float maxY = coorsY[coorsY.Count - 1];
        float minY = coorsY[0];

        float sizeX = maxX - minX;
        float sizeY = maxY - minY;

        this.mRect.sizeDelta = new Vector2(sizeX, sizeY);
        // Both lists contain 0, so min <= 0 <= max, and the branches reduce to posX =
        // -(minX+maxX)/2 and posY = (minY+maxY)/2; for minX -100 and maxX 20, the else branch
        // gives 100 - 60 = 40.
        float posX = 0f;
        if (Mathf.Abs(maxX) > Mathf.Abs(minX))
        {
            posX = Mathf.Abs(maxX) - sizeX / 2f;
            if (maxX > 0)
                posX *= -1;
        }
        else
        {
            posX = Mathf.Abs(minX) - sizeX / 2f;
            if (minX > 0)
                posX *= -1;
        }

        float posY = 0f;
        if (Mathf.Abs(maxY) > Mathf.Abs(minY))
        {
            posY = Mathf.Abs(maxY) - sizeY / 2;
            if (maxY < 0)
                posY *= -1;
        }
        else
        {
            posY = Mathf.Abs(minY) - sizeY / 2f;
            if (minY < 0)
                posY *= -1;
        }
        // The mesh and the stroke shift so the bounding box is centered on mRect; the y sign is
        // opposite because the drawn shape is flipped vertically.
        Vector2 oldPos = new Vector2(posX, posY);
        this.Mesh.transform.localPosition = oldPos;
        this.Stroke.transform.localPosition = oldPos;
        // centerPos is the negated centroid, so subtracting it adds the centroid x, and adding it
        // subtracts the centroid y, which places the number at the flipped centroid.
        this.mText.transform.localPosition = new Vector2(oldPos.x - this.centerPos.x, oldPos.y + this.centerPos.y);
    }

    /// <summary>
    /// Polygon의 영역색이 어둡다면 true를 리턴하고 밝다면 false 를 리턴한다.
    /// </summary>
    /// <returns></returns>
    public bool IsDarkColor()
    {
        LABColor mColor = LABColor.FromColor(this.svgColor);
        // Lightness below 50 counts as dark; SetNumberColor then uses white digits, and black
        // otherwise.
        return mColor.l < 50;
    }

    /// <summary>
    /// UIPolygon의 영역의 색상 메쉬(Mesh)를 보여줄지 안보여줄지 정한다.
    /// </summary>
    /// <param name="isShow"></param>
    public void ActiveMesh(bool isShow = true)
    {
        Mesh.gameObject.SetActive(isShow);
    }

    public void ActiveNumber()
    {
        bool isShow = true;
        // The number shows only when the game's number toggle is on and the board camera scale
        // passes IsNumberVisible.
        if (!UIControl.gUIControl.uiGame.isNumberOn ||
            !IsNumberVisible())
            isShow = false;

        ActiveNumber(isShow);
    }

    /// <summary>
    /// 영역내 숫자 모델을 활성화 할 것인지 정한다.
    /// </summary>
    /// <param name="isShow"></param>
    public void ActiveNumber(bool isShow)
    {
        // A request to show an already active number does nothing; a request to hide is always
        // applied.
        if (mText.gameObject.activeSelf && isShow)
            return;

        // The text is filled from index the first time it is shown while empty.
        if (isShow && mText.text == "")
            mText.text = (index).ToString();
        mText.gameObject.SetActive(isShow);
    }

    public void SetNumberColor()
    {
        Color color = isDark ? Color.white : Color.black;
        SetNumberColor(color);
    }

    public void SetNumberColor(Color color)
    {
        mText.color = color;
    }


    /// <summary>
    /// 영역의 크기를 얻어온다.
    /// </summary>
    /// <returns></returns>
    public Vector2 GetSize()
    {
        return this.mRect.sizeDelta;
    }


    /// <summary>
    /// 영역의 테두리(border) 라인 랜더러를 활성화 할 것이지 정한다.
    /// </summary>
    /// <param name="isShow">Show / Hide</param>
    public void ActiveStroke(bool isShow = true)
    {
        if (useGLLine)
        {
            ActiveStrokeWithGL(isShow);
            return;
        }

        Stroke.gameObject.SetActive(isShow);

        if(isShow)
        {
            // For NORMAL, MEDIUM and LARGE scales the widths become 0.8, 0.4 and 0.2.
            if(UIControl.gUIControl.GetCurrentScale() == UIControl.SCALE.NORMAL &&
                Stroke.startWidth != DEFAULT_LINE_WIDTH)
            {
                Stroke.startWidth = DEFAULT_LINE_WIDTH * 1.6f;
                Stroke.endWidth = DEFAULT_LINE_WIDTH * 1.6f;
            }
            else if (UIControl.gUIControl.GetCurrentScale() == UIControl.SCALE.MEDIUM &&
                Stroke.startWidth != DEFAULT_LINE_WIDTH * 0.4f)
            {
                Stroke.startWidth = DEFAULT_LINE_WIDTH * 0.8f;
                Stroke.endWidth = DEFAULT_LINE_WIDTH * 0.8f;
            }
            else if (UIControl.gUIControl.GetCurrentScale() == UIControl.SCALE.LARGE &&
                Stroke.startWidth != DEFAULT_LINE_WIDTH * 0.2f)
            {
                Stroke.startWidth = DEFAULT_LINE_WIDTH * 0.4f;
                Stroke.endWidth = DEFAULT_LINE_WIDTH * 0.4f;
            }
        }
    }

    public void ActiveStrokeWithGL(bool isShow = true)
    {
        // Polygons on the board's shared renderer are keyed by index, so removal needs only the
        // index.
        if (isShow)
            glLine.AddPolygon(index, glPoints);
        else
            glLine.RemovePolygon(index);
    }

    public void ActiveHighlight(bool isShow = true)
    {
        // Until ToGray runs, grayColor is default(Color), which is transparent black.
        Color changeColor = grayColor;
        float alpha = -1f;
        if(isShow)
        {
            changeColor = svgColor;
            alpha = 0.2f;
        }
        ChangeColor(changeColor, alpha);
    }

    public void ShowStroke(List<float> coorsX, List<float> coorsY)
    {
        Vector3[] coors = new Vector3[coorsX.Count];
        for (int i = 0; i < coorsX.Count; i++)
        {
            coors[i] = new Vector3(coorsX[i], coorsY[i], 0);
        }

        this.Stroke.positionCount = coors.Length;
        this.Stroke.SetPositions(coors);
        // Rotating 180° about X flips y, so the path's downward y values are drawn upward.
        this.Stroke.transform.localRotation = Quaternion.Euler(180, 0, 0);
    }

    public void ShowStroke(List<float> coorsX, List<float> coorsY, bool useGL)
    {
        if (!useGL)
        {
            ShowStroke(coorsX, coorsY);
            return;
        }

        // The LineRenderer is hidden; GL points use absolute coordinates with y negated and the
        // same 256 and 320 times drawFactor offsets as ResetPosition, so the outline lines up with
        // mRect.
        this.Stroke.gameObject.SetActive(false);

        Vector2[] coors = new Vector2[coorsX.Count];
        for (int i = 0; i < coorsX.Count; i++)
        {
            coors[i] = new Vector2((defaultPos.x + coorsX[i]) - 256f * drawFactor, (-defaultPos.y - coorsY[i]) + 320f * drawFactor);
        }

        glPoints = coors;

        glLine.AddPolygon(index, coors);
    }

    /// <summary>
    /// 영역의 위치를 0,0으로 리셋한다.
    /// </summary>
    public void ResetPosition()
    {
        Vector2 pos = Mesh.transform.localPosition;
        // With the Mesh offset from SetSize, x becomes defaultPos.x + (minX+maxX)/2 -
        // 256*drawFactor, which is the bounding-box centre in the board's flipped coordinates.
        this.mRect.localPosition = new Vector2(defaultPos.x - pos.x - 256f * this.drawFactor, -defaultPos.y - pos.y + 320f * this.drawFactor);
    }

    /// <summary>
    /// 주어진 factor 팩터값으로 Polygon을 만든다.
    /// </summary>
    /// <param name="factor">그리기 비율</param>
    public void Draw(float factor = 1f, bool resetPos = true)
    {
        // A new factor re-parses every coordinate; callers such as PlayScale pass resetPos false
        // to keep the current placement.
        if (drawFactor != factor)
        {
            this.drawFactor = factor;
            ParsePath();
            if(resetPos)
                ResetPosition();
        }
        else
        {
            // isInit is set only in this branch, so after a first Draw with a new factor, the next
            // Draw with that factor still fills once.
            if (isInit)
                return;
            isInit = true;
        }

        SVG.Clear();
        SVG.Path(this.svgPath);
        Mesh.Fill(SVG);
        ChangeColor(this.svgColor);

        mTrigger.gameObject.SetActive(false);
    }

    public void SetPosition(Vector2 pos)
    {
        this.mRect.localPosition = pos;
    }

    public void ActiveEffect(bool isShow = true)
    {
        mEffect.SetActive(isShow);

        if (isShow)
        {
            ParticleSystem particle = mEffect.GetComponent<ParticleSystem>();
            particle.startColor = svgColor;
            // The particle size shrinks as the camera zooms in but never drops below 1: view scale
            // 2 gives 4, and view scale 10 gives 0.8, which becomes 1.
            particle.startSize = Mathf.Max(effectBorderWidthFactor / UIControl.gUIControl.uiBoard.cameraViewScale, 1f);

            AnimationState anim;
            // The clip rewinds to time 0 so it restarts even if it was already playing.
            anim = mAnim["PolyMatch_center_fade_out"];
            anim.time = 0f;
            anim.speed = 1f;
            mAnim.Play("PolyMatch_center_fade_out");
        }
    }

    public IEnumerator PlayMatchAnim(Callback callback = null)
    {
        float startScale = 1f;
        float endScale = 1.5f;
        float totalTime = 0.4f;
        float deltaTime = 0f;

        // Over 0.4 s the scale grows from 1 to 1.5 while alpha falls from 1 to 0; at 0.2 s this is
        // scale 1.25 and alpha 0.5.
        while (deltaTime < totalTime)
        {
            Color curColor = new Color(svgColor.r, svgColor.g, svgColor.b, 1 - (deltaTime / totalTime));
            float factor = (startScale + (endScale - startScale) * deltaTime / totalTime);
            SetScale(factor);
            ChangeColor(curColor);

            yield return new WaitForEndOfFrame();
            // Time advances after the frame wait, and the callback runs one frame after the loop
            // ends.
            deltaTime += Time.deltaTime;
        }

        yield return null;

        if (callback != null)
            callback();
    }

    /// <summary>
    /// 그레이 레벨 색상으로 바꾼다.
    /// </summary>
    public void ToGray(float alpha = 1f)
    {
        this.ActiveMesh(true);

        LABColor c = LABColor.FromColor(this.svgColor);
        // Setting a and b to zero keeps only lightness; the largest RGB channel is then used so
        // all three channels are equal.
        c = new LABColor(c.l, 0, 0);
        Color color = LABColor.ToColor(c);
        float l = Mathf.Max(color.r, color.b, color.g);
        grayColor = new Color(l, l, l, alpha);
        ChangeColor(grayColor);
    }

    public void ChangeLayer(Define.PolyLayer polyLayer)
    {
        int layer = (int)polyLayer;
        this.gameObject.layer = layer;
        this.mShape.gameObject.layer = layer;
        this.Mesh.gameObject.layer = layer;
        this.Stroke.gameObject.layer = layer;
        this.mEffect.gameObject.layer = layer;
        this.mText.gameObject.layer = layer;
    }

    public void ChangeMaterial(Material m)
    {
        MeshRenderer mMesh = this.Mesh.GetComponent<MeshRenderer>();
        mMesh.material = m;
    }

    public void DrawInSize(Vector2 size)
    {
        // Dividing by drawFactor gives the size at factor 1; a 200x100 shape fitted into 100x100
        // is wider than the box, so the factor is 0.5 and the result is 100x50.
        float getSizeX = mRect.sizeDelta.x / drawFactor;
        float getSizeY = mRect.sizeDelta.y / drawFactor;

        float factor = 1f;
        if (getSizeX / getSizeY > size.x / size.y)
            factor = size.x / getSizeX;
        else
            factor = size.y / getSizeY;
        Draw(factor);

        // After fitting, mRect is placed half the target height below its parent's origin.
        SetPosition(new Vector2(0f, -size.y * 0.5f));
    }

    public void SetScale(Vector2 size)
    {
        float getSizeX = mRect.sizeDelta.x;
        float getSizeY = mRect.sizeDelta.y;

        float scale = 1f;
        // Uses the same aspect-ratio fit as DrawInSize, but on localScale with the current size;
        // drawFactor is unchanged.
        if (getSizeX / getSizeY > size.x / size.y)
            scale = size.x / getSizeX;
        else
            scale = size.y / getSizeY;
        SetScale(scale);
    }

    public void SetScale(float scale)
    {
        mRect.localScale = new Vector3(scale, scale, mRect.localScale.z);
    }

    public IEnumerator PlayScale(float scale, float duration = 0.2f, bool displayNum = false, Callback endCallback = null)
    {
        float startScale = drawFactor;
        float endScale = scale;
        float totalTime = duration;
        float deltaTime = 0f;

        while (deltaTime < totalTime)
        {
            // The factor runs from the current drawFactor to the target, and each step re-parses
            // the path; calling ActiveNumber after Draw overrides the visibility that ParsePath
            // chose.
            float factor = startScale + (endScale - startScale) * deltaTime / totalTime;
            Draw(factor, false);
            ActiveNumber(displayNum);
            yield return new WaitForEndOfFrame();
            deltaTime += Time.deltaTime;
        }

        // Applies the exact target, since the loop stops on time and its last factor can fall
        // short.
        Draw(scale, false);
        ActiveNumber(displayNum);

        yield return null;

        if (endCallback != null)
            endCallback();

    }

    public void ChangeColor(Color color, float alpha = -1f)
    {
        this.ActiveMesh(true);

        // -1 means "use the color's own alpha"; the alpha goes to the shader's "_Alpha" separately
        // from material.color.
        if (alpha == -1f)
            alpha = color.a;

        MeshRenderer meshRenderer = this.Mesh.GetComponent<MeshRenderer>();
        meshRenderer.material.color = color;
        meshRenderer.material.SetFloat("_Alpha", alpha);
    }

    public void ChangeLine(Color color, float width = DEFAULT_LINE_WIDTH, float alpha = -1f)
    {
        Stroke.startColor = color;
        Stroke.endColor = color;
        Stroke.startWidth = width;
        Stroke.endWidth = width;

        // Same -1 rule as ChangeColor.
        if (alpha == -1f)
            alpha = color.a;

        LineRenderer mLine = this.Stroke.GetComponent<LineRenderer>();
        mLine.material.SetFloat("_Alpha", alpha);
    }

    public bool IsNumberVisible()
    {
        // Compares the board camera's view scale with a fixed 1.2.
        return UIControl.gUIControl.uiBoard.cameraViewScale >= 1.2f;
    }

    public Vector3 GetCenterPosition()
    {
        // The text transform sits at the centroid (see SetSize), so this is the shape's centre in
        // world space.
        return this.mText.transform.position;
    }
    public Vector3 GetScreenPosition(Camera cam)
    {
        Vector3 pos = GetCenterPosition();
        return cam.WorldToScreenPoint(pos);
    }

    public IEnumerator ShowBlinkColor()
    {
        ActiveMesh(true);

        Color32 color = (Color32)svgColor;
        float startAlpha = 204f;
        float endAlpha = 51f;
        float loop = 1f;
        float t = 0f;
        bool up = true;
        // Runs once per fixed update until the board's hint flag is cleared.
        while (UIControl.gUIControl.uiBoard.isHintActive)
        {
            if (up)
                t += Time.deltaTime;
            else
                t -= Time.deltaTime;
            // t bounces between 0 and 1; alpha is lerped from 51 to 204, so t 0.5 gives byte 127.
            if (t > loop || t <= 0)
                up = !up;
            t = Mathf.Clamp(t, 0f, 1f);
            byte alpha = (byte)Mathf.Lerp(endAlpha, startAlpha, t / loop);
            ChangeColor(new Color32(color.r, color.g, color.b, alpha));
            yield return new WaitForFixedUpdate();
        }

        // After the hint ends, painted regions get their full color back, and unpainted ones hide
        // the mesh.
        if (UIControl.gUIControl.mCurrentDataLevel.isPainted(index))
            ChangeColor(svgColor);
        else
            ActiveMesh(false);
    }

    private void SetCenterOfPolygon(List<float> coorsX, List<float> coorsY)
    {
        // Appending the first point again closes the polygon, so the loop below also covers the
        // last-to-first edge.
        Vector2[] coors = new Vector2[coorsX.Count + 1];

        for (int i = 0; i < coorsX.Count; i++)
        {
            coors[i] = new Vector2(coorsX[i], coorsY[i]);
        }
        coors[coors.Length - 1] = new Vector2(coorsX[0], coorsY[0]);
        float cx = 0;
        float cy = 0;

        float tmp;
        float area = 0;
        // area sums trapezoids, which is the negative of the standard signed area, so cx and cy
        // come out negated; for the square (0,0),(10,0),(10,10),(0,10) this gives area -100 and
        // centerPos (-5,-5).
        for (int i = 0; i < coors.Length - 1; i++)
        {
            tmp = coors[i].x * coors[i + 1].y - coors[i + 1].x * coors[i].y;
            cx += ((coors[i].x + coors[i + 1].x) * tmp);
            cy += ((coors[i].y + coors[i + 1].y) * tmp);
            area += (coors[i + 1].x - coors[i].x) * (coors[i + 1].y + coors[i].y) / 2;
        }

        cx /= (6 * area);
        cy /= (6 * area);

        svgArea = area;
        this.centerPos = new Vector2(cx, cy);

        if (!noNumber)
            SetVisibleFactor(coors);
    }

    private void SetVisibleFactor(Vector2[] points)
    {
        List<float> minDists = new List<float>();
        // Negating centerPos gives the real centroid; horizontal and vertical segments 720 units
        // long are cast through it against each edge.
        Vector2 center = new Vector2(-centerPos.x, -centerPos.y);
        for (int i = 0; i < points.Length; i++)
        {
            Vector2 l1p1 = new Vector2(center.x - 360f, center.y);
            Vector2 l1p2 = new Vector2(center.x + 360f, center.y);
            Vector2 l2p1 = new Vector2(center.x, center.y - 360f);
            Vector2 l2p2 = new Vector2(center.x, center.y + 360f);
            Vector2 l3p1 = points[i];
            Vector2 l3p2;
            // Because the last point repeats the first, the final pair forms a zero-length edge
            // that IntersectionPoint rejects.
            if (i == points.Length - 1)
                l3p2 = points[0];
            else
                l3p2 = points[i + 1];

            Vector2 point;
            // 중심점에서 가로로 그어지는 직선 1
            if (IntersectionPoint(l1p1, l1p2, l3p1, l3p2, out point))
            {
                float dist = Mathf.Abs(point.x - center.x);
                minDists.Add(dist);
            }

            // 중심점에서 세로로 그어지는 직선
            if (IntersectionPoint(l2p1, l2p2, l3p1, l3p2, out point))
            {
                float dist = Mathf.Abs(point.y - center.y);
                minDists.Add(dist);
            }
        }

        // If no edge is hit, numberVisibleScale and the font size keep their previous values.
        if (minDists.Count == 0)
            return;

        float minDist = minDists[0];
        foreach (float d in minDists)
            minDist = Mathf.Min(minDist, d);

        float numberHeight = 0.1f * 0.625f;
        // For index 12 (two digits) and minDist 10: 300 * 0.125 * 0.5 / 10 = 1.875, and the font
        // size is 10 / 0.1 = 100, capped at 200 and then scaled by drawFactor.
        numberVisibleScale = DEFAULT_FONT_SIZE * (index.ToString().Length * numberHeight) * 0.5f / minDist;

        float size = minDist / (index.ToString().Length * 0.1f * 0.5f);
        size = Mathf.Min(numberSizeMax, size);
        mText.fontSize = Mathf.CeilToInt(size * this.drawFactor);
    }

    /// 교차점이 직선 조각 위에 있지 않다면 false
    private bool IntersectionPoint(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, out Vector2 intersection)
    {
        intersection = new Vector2();
        // b is the cross product of the two directions; zero means the lines are parallel or one
        // segment has zero length.
        float b = (p2.x - p1.x) * (p4.y - p3.y) - (p2.y - p1.y) * (p4.x - p3.x);
        if (b == 0)
            return false;

        // These are the positions along each segment; an intersection counts only if both lie in
        // [0,1].
        float aPlaneNF = ((p3.x - p1.x) * (p4.y - p3.y) - (p3.y - p1.y) * (p4.x - p3.x)) / b;
        float bPlaneNF = ((p3.x - p1.x) * (p2.y - p1.y) - (p3.y - p1.y) * (p2.x - p1.x)) / b;
        if (aPlaneNF < 0 || aPlaneNF > 1 || bPlaneNF < 0 || bPlaneNF > 1)
            return false;

        intersection.x = p1.x + aPlaneNF * (p2.x - p1.x);
        intersection.y = p1.y + aPlaneNF * (p2.y - p1.y);

        return true;
    }

    /// <summary>
    /// The pointer and drag handlers have empty bodies, so these events trigger nothing in this
    /// class.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
    }
}

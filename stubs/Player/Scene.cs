// Unity player stand-in: what the game's scene file and its prefabs hold in Unity. Builds the
// scene (the loader, the Canvas with UIControl and every screen, the board, the two cameras) and a
// template for every "Prefabs/<name>" the scripts load, with the serialized fields wired.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using BELVILIX.Lines;
using Object = UnityEngine.Object;

public static class Scene
{
    static readonly Dictionary<Type, Component> sLinks = new Dictionary<Type, Component>();
    // List and array fields with a fixed number of entries in the scene; other lists start empty.
    static readonly Dictionary<string, int> sCounts = new Dictionary<string, int>
    {
        { "mStars", 5 }, { "barCrown", 3 }, { "getCrownAni", 3 }, { "mAnimations", 3 },
        { "dateSelectAniImg", 2 }, { "mSaveAnimationClip", 2 }, { "mAnimationClip", 1 },
    };
    // Game components a field may get as a child of its own; other game types are linked or left empty.
    static readonly Type[] sOwnParts = { typeof(ScrollPage), typeof(UIScrollRectController) };

    static string sRoot;

    /// <summary>
    /// The repository: the folder holding Game.slnx, above the running program.
    /// </summary>
    public static string Root
    {
        get
        {
            if (sRoot == null)
            {
                sRoot = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(sRoot, "Game.slnx")))
                    sRoot = Path.GetDirectoryName(sRoot.TrimEnd('/'));
            }
            return sRoot;
        }
    }

    /// <summary>
    /// Points the stand-ins at this machine: the repository's data and a save folder.
    /// </summary>
    static void Setup(string saveDir)
    {
        Directory.CreateDirectory(saveDir);
        Application.persistentDataPath = saveDir;
        Resources.Root = Path.Combine(Root, "src", "Resources");
        WWW.ServeRoot = Path.Combine(Root, "stubs", "www");
        RemoteSettings.FilePath = Path.Combine(Root, "stubs", "remote-settings.json");
        PlayerPrefs.Reload();
    }

    /// <summary>
    /// Builds the prefabs and the scene, then wakes the scene as Unity does on load.
    /// </summary>
    public static GameObject Build(string saveDir)
    {
        Engine.Reset();
        FreshStatics();
        Setup(saveDir);
        sLinks.Clear();
        RegisterPrefabs();
        RemoteSettings.ForceUpdate();

        GameObject scene = new GameObject("Scene");
        scene.SetActive(false);
        Node("MessengerHelper", scene.transform, typeof(MessengerHelper));
        GameLoader loader = Node("Loader", scene.transform, typeof(SimpleSQL.SimpleSQLManager), typeof(GameLoader)).GetComponent<GameLoader>();

        Camera game = Node("GameCamera", scene.transform, typeof(Camera), typeof(LineRendererCamera)).GetComponent<Camera>();
        game.fieldOfView = 60f;
        Camera ui = Node("UICamera", scene.transform, typeof(Camera)).GetComponent<Camera>();
        ui.orthographic = true;
        ui.orthographicSize = 640f;
        ui.gameObject.tag = "MainCamera";
        ui.transform.position = new Vector3(0, 0, -1000f);

        GameObject board = Node("UIBoard", scene.transform, typeof(GLLineRenderer), typeof(UIBoard));
        GameObject canvasGo = Node("Canvas", scene.transform, typeof(Canvas), typeof(AudioSource));
        canvasGo.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sound/Background01");
        UIControl control = canvasGo.AddComponent<UIControl>();
        control.gameCamera = game;
        control.uiCamera = ui;
        control.canvas = canvasGo.GetComponent<Canvas>();
        loader.canvas = control.canvas;
        Link(board.GetComponent<UIBoard>());

        Type[] screens = { typeof(UILibrary), typeof(UIMyWorks), typeof(UIOption), typeof(UIGame), typeof(UILoading),
            typeof(UITopicLibrary), typeof(UIDaily), typeof(UIMore), typeof(UIQuitWindow), typeof(SelfAdQuitDialog),
            typeof(UIGiftIcon), typeof(UITimeOut), typeof(UIHintGuide) };
        foreach (Type t in screens)
            Link(Node(t.Name, canvasGo.transform, t).GetComponent(t));
        foreach (Component c in new List<Component>(sLinks.Values))
            Wire(c);
        Wire(control);
        // The daily calendar too waits inactive: its Awake starts the timer that lets it page,
        // which closing it at start would stop.
        foreach (Type t in new[] { typeof(UITopicLibrary), typeof(UIMore), typeof(UIQuitWindow), typeof(SelfAdQuitDialog), typeof(UITimeOut), typeof(UIHintGuide), typeof(UIDaily) })
            sLinks[t].gameObject.SetActive(false);
        ArrangeScreens();

        // The scene's carousels wake before the screens that fill them, as they do in Unity.
        UIScrollRectController[] carousels = scene.GetComponentsInChildren<UIScrollRectController>(true);
        Transform[] parents = Array.ConvertAll(carousels, c => c.transform.parent);
        foreach (UIScrollRectController c in carousels)
        {
            c.transform.SetParent(scene.transform, false);
            c.transform.SetSiblingIndex(2);
        }
        scene.SetActive(true);
        for (int i = 0; i < carousels.Length; i++)
            carousels[i].transform.SetParent(parents[i], false);
        Engine.Frame();
        return scene;
    }

    static Dictionary<FieldInfo, object> sStatics;

    /// <summary>
    /// A new launch starts the scripts' static fields afresh, as a new process of the app would.
    /// </summary>
    static void FreshStatics()
    {
        if (sStatics == null)
        {
            sStatics = new Dictionary<FieldInfo, object>();
            foreach (Type t in typeof(UIControl).Assembly.GetTypes())
                if (!t.ContainsGenericParameters)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral && !f.IsInitOnly && (f.FieldType.IsValueType || f.GetValue(null) == null))
                            sStatics[f] = f.GetValue(null);
        }
        foreach (KeyValuePair<FieldInfo, object> f in sStatics)
            f.Key.SetValue(null, f.Value);
    }

    static void Link(Component c)
    {
        sLinks[c.GetType()] = c;
    }

    /// <summary>
    /// A UI node: a GameObject with a RectTransform and the given components, under parent.
    /// </summary>
    public static GameObject Node(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
            go.transform.SetParent(parent, false);
        foreach (Type t in components)
            go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Fills each empty serialized field of a game component with what the scene would hold:
    /// the scene's screen of that type, or a child object named after the field.
    /// </summary>
    public static void Wire(Component c)
    {
        for (Type t = c.GetType(); t != null && t.Assembly == typeof(UIControl).Assembly; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                    continue;
                object v = f.GetValue(c);
                if (v is Object o ? o != null : v != null && !(v is IList l && l.Count == 0 && sCounts.ContainsKey(f.Name)))
                    continue;
                object made = Make(f.FieldType, f.Name, c.transform);
                if (made != null)
                    f.SetValue(c, made);
            }
        }
    }

    static object Make(Type ft, string name, Transform parent)
    {
        if (ft == typeof(GameObject))
            return Node(name, parent);
        if (ft == typeof(AnimationClip))
            return new AnimationClip { name = name };
        if (ft == typeof(Material))
            return new Material();
        if (typeof(Component).IsAssignableFrom(ft))
        {
            if (sLinks.TryGetValue(ft, out Component linked))
                return linked;
            if (ft == typeof(Transform) || ft == typeof(RectTransform))
                return Node(name, parent).transform;
            bool own = ft.Assembly != typeof(UIControl).Assembly || Array.IndexOf(sOwnParts, ft) >= 0;
            if (!own || ft.IsAbstract)
                return null;
            Component c = Node(name, parent, ft).GetComponent(ft);
            if (c is ScrollRect s)
                Scroll(s);
            if (c is Animation a)
                a.AddClip(new AnimationClip { name = name + "_in" }, name + "_in");
            if (c is ScrollPage)
                Scroll(Add<ScrollRect>(c.gameObject), 3);
            if (c is UIScrollRectController sc)
                Carousel(sc);
            if (ft.Assembly == typeof(UIControl).Assembly)
                Wire(c);
            return c;
        }
        Type item = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
        if (item == null || !typeof(Object).IsAssignableFrom(item))
            return null;
        int n = sCounts.TryGetValue(name, out int k) ? k : 0;
        IList list = ft.IsArray ? Array.CreateInstance(item, n) : (IList)Activator.CreateInstance(ft);
        for (int i = 0; i < n; i++)
        {
            object e = Make(item, name + i, parent);
            if (ft.IsArray)
                list[i] = e;
            else
                list.Add(e);
        }
        return list;
    }

    static T Add<T>(GameObject go) where T : Component
    {
        T c = go.GetComponent<T>();
        return c != null ? c : go.AddComponent<T>();
    }

    /// <summary>
    /// A ScrollRect with its viewport and content, and pages children of the content.
    /// </summary>
    static void Scroll(ScrollRect s, int pages = 0)
    {
        RectTransform view = (RectTransform)Node("Viewport", s.transform).transform;
        view.sizeDelta = new Vector2(720, 1000);
        s.viewport = view;
        s.content = (RectTransform)Node("Content", view).transform;
        for (int i = 0; i < pages; i++)
            Node("Page" + i, s.content);
    }

    /// <summary>
    /// The banner carousel: a page sample with its layout group inside a horizontal scroll area.
    /// </summary>
    static void Carousel(UIScrollRectController sc)
    {
        ScrollRect s = Add<ScrollRect>(sc.gameObject);
        Scroll(s);
        sc.mScrollRect = s;
        sc.viewPort = s.viewport;
        sc.viewPort.sizeDelta = new Vector2(720, 330);
        sc.horizontalScrollArea = s.content;
        sc.pageSample = (RectTransform)Node("PageSample", s.content, typeof(VerticalLayoutGroup)).transform;
        sc.pageSample.sizeDelta = new Vector2(720, 330);
        sc.verticalItemHeight = 330;
        sc.togglesLayout = Node("Toggles", sc.transform, typeof(HorizontalLayoutGroup)).GetComponent<HorizontalLayoutGroup>();
        ((RectTransform)sc.togglesLayout.transform).sizeDelta = new Vector2(300, 20);
        sc.toggleSample = Node("Toggle", sc.togglesLayout.transform);
        ((RectTransform)sc.toggleSample.transform).sizeDelta = new Vector2(20, 20);
        Node("On", sc.toggleSample.transform);
    }

    /// <summary>
    /// What the scene's screens hold beyond their script fields.
    /// </summary>
    static void ArrangeScreens()
    {
        UILibrary library = (UILibrary)sLinks[typeof(UILibrary)];
        library.mBannerScrollController.transform.SetParent(library.mBannerContent, false);
        VerticalScrollControl rows = library.mScroll.gameObject.AddComponent<VerticalScrollControl>();
        rows.mScrollRect = library.mScroll;
        rows.viewPort = library.mScroll.viewport;
        rows.itemsParent = library.mScroll.content;
        rows.verticalItemHeight = 300;
        rows.addVisibleListener = true;
        // The tile lists lay their tiles out in rows; My Works and a topic build theirs in the
        // scroll content.
        UIMyWorks works = (UIMyWorks)sLinks[typeof(UIMyWorks)];
        UITopicLibrary topic = (UITopicLibrary)sLinks[typeof(UITopicLibrary)];
        Object.Destroy(works.mParent.gameObject);
        Object.Destroy(topic.mParent.gameObject);
        works.mParent = works.mScroll.content;
        topic.mParent = topic.mScroll.content;
        foreach (ScrollRect s in new[] { library.mScroll, works.mScroll, topic.mScroll })
            s.content.gameObject.AddComponent<Grid>();
        UIMore more = (UIMore)sLinks[typeof(UIMore)];
        more.mScrollController.horizontalMovePage = false;
        // The game screen: the bars and tips play show/hide animations; the tray of pieces (mBar) is
        // the content of the scroll area at the bottom of the screen (y 100).
        UIGame game = (UIGame)sLinks[typeof(UIGame)];
        foreach (string f in new[] { "mTopNormal", "mTopComplete", "mBottomNormal", "mBottomComplete", "mWaterMask", "mHintTips", "mNumberTips", "mMusicTips", "mUseHintTips" })
            ((GameObject)Get(game, f)).AddComponent<Animation>();
        ((GameObject)Get(game, "mFinishEffect")).AddComponent<ParticleSystem>();
        // The tool buttons sit in the tool bar, each icon in its button; the first name holds the rest.
        string[][] tools = { new[] { "mTools", "mHintItem", "mNumberItem", "mMusicOn", "mMusicOff", "mZoomItem" },
            new[] { "mHintItem", "mHintOn", "mHintOff", "mHintCounter", "mHintAdd" }, new[] { "mHintCounter", "mHintNumber" },
            new[] { "mNumberItem", "mNumberOn", "mNumberOff" }, new[] { "mZoomItem", "mZoomIn", "mZoomOut" } };
        Func<string, Transform> part = f => Get(game, f) is GameObject g ? g.transform : ((Component)Get(game, f)).transform;
        foreach (string[] t in tools)
            for (int i = 1; i < t.Length; i++)
                part(t[i]).SetParent(part(t[0]), false);
        game.mScrollRect.transform.localPosition = new Vector3(0, -540f, 0);
        RectTransform bar = (RectTransform)Get(game, "mBar");
        bar.SetParent(game.mScrollRect.viewport, false);
        Object.Destroy(game.mScrollRect.content.gameObject);
        game.mScrollRect.content = bar;
    }

    static GameObject Template(string name, Type type, string rootField = null)
    {
        GameObject go = Node(name, sPrefabs.transform, type);
        if (rootField != null)
            Set(go.GetComponent(type), rootField, go.transform);
        Wire(go.GetComponent(type));
        Resources.RegisterPrefab(name, go);
        return go;
    }

    static GameObject sPrefabs;

    /// <summary>
    /// The prefabs under Resources/Prefabs: each a template of the component its callers expect.
    /// </summary>
    static void RegisterPrefabs()
    {
        sPrefabs = new GameObject("Prefabs");
        sPrefabs.SetActive(false);
        Template("UIGDPRConfirmDialog", typeof(UIGDPRConfirmDialog));
        Template("UIAdsWindow", typeof(SelfAdInterstitial));
        Template("UIAdPlacement", typeof(UIAdPlacement));
        Template("UIBannerItem", typeof(UIBannerItem));
        Template("UIPay", typeof(UIPay));
        Template("UITimeOut", typeof(UIPopup));
        Template("UIUnlock", typeof(UIPopup));
        Template("UIGotHints", typeof(UIPopup));
        Template("UITipSaved", typeof(UITipSaved));
        Template("UITipDone", typeof(UITipSaved));
        Template("UITipRate", typeof(UITipRate));
        Template("UIGuide", typeof(UIGuide));
        Template("UIHintsGuide", typeof(UIGuide));
        Template("UIGetHints", typeof(UIHintFetch));
        Template("UITipVideoUnavailable", typeof(UITipVideoUnavailable));
        Template("UIGetCrown", typeof(UIGetCrown));
        Template("UIMoreListItem", typeof(UIMoreListItem));
        Tile(Template("UIPaintImageItem", typeof(UIPaintImageItem)));
        Tile(Template("UIDailyImageItem", typeof(UIPaintImageItem)));

        UIPoly p = Template("UIPoly", typeof(UIPoly), "mRect").GetComponent<UIPoly>();
        Component mesh = (Component)Get(p, "Mesh");
        mesh.gameObject.AddComponent<MeshRenderer>();
        ((GameObject)Get(p, "mEffect")).AddComponent<ParticleSystem>();
        ((Animation)Get(p, "mAnim")).AddClip(new AnimationClip(), "PolyMatch_center_fade_out");

        GameObject button = Template("UIPolyButton", typeof(UIPolyButton));
        ((RectTransform)button.transform).sizeDelta = new Vector2(100, 100);
    }

    /// <summary>
    /// A picture tile: its parts in one frame, child 0, which VerticalScrollControl shows only in
    /// view; the date shows on daily tiles only (their Create turns it on).
    /// </summary>
    static void Tile(GameObject tile)
    {
        Transform frame = Node("Frame", null).transform;
        foreach (Transform part in tile.transform)
            part.SetParent(frame, false);
        frame.SetParent(tile.transform, false);
        tile.GetComponent<UIPaintImageItem>().gDailyDate.SetActive(false);
    }

    static object Get(object o, string field)
    {
        return o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
    }

    static void Set(object o, string field, object value)
    {
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
    }
}

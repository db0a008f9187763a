// Unity player stand-in: the host's input and output. Typed commands stand for the touches, taps
// and frames a device would give the game; `tree` stands for the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>
    /// Runs one command line and returns what it did.
    /// </summary>
    public static string Run(string line)
    {
        string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0)
            return "";
        try
        {
            switch (a[0])
            {
                case "tree": return Tree(a.Length > 1 ? Find(a[1]) : null);
                case "call": return Call(Find(a[1]), a[2], a.Skip(3).ToArray());
                case "click": return Click(Find(a[1]));
                case "scroll":
                    ScrollRect s = Find(a[1]).GetComponentInChildren<ScrollRect>(true);
                    s.verticalNormalizedPosition = Num(a[2]);
                    Engine.Frame();
                    return "scrolled " + s.name + " to " + a[2];
                case "drag": return Drag(Find(a[1]), new Vector2(Num(a[2]), Num(a[3])));
                case "wheel": return Wheel(Find(a[1]), Num(a[2]));
                case "where": return a[1] + " at " + Where(Find(a[1]));
                case "wait":
                    Engine.Run(Num(a[1]));
                    return "waited " + a[1] + " s";
                case "quit":
                    Engine.Quit();
                    return "saved and quit";
            }
            return "unknown command: " + a[0];
        }
        catch (Exception e)
        {
            Exception inner = e is TargetInvocationException t ? t.InnerException : e;
            return "error: " + inner.GetType().Name + ": " + inner.Message;
        }
    }

    static float Num(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static IEnumerable<GameObject> All()
    {
        return Engine.sObjects.Where(g => g != null && g.name != "Prefabs" && !Under(g.transform, "Prefabs"));
    }

    static bool Under(Transform t, string name)
    {
        for (Transform p = t.parent; p != null; p = p.parent)
            if (p.name == name)
                return true;
        return false;
    }

    /// <summary>
    /// The object of that name, active ones first; "name#N" is the Nth match (from 1).
    /// </summary>
    public static GameObject Find(string name)
    {
        int n = 1;
        int hash = name.LastIndexOf('#');
        if (hash > 0)
        {
            n = int.Parse(name.Substring(hash + 1));
            name = name.Substring(0, hash);
        }
        List<GameObject> found = All().Where(g => g.name == name).OrderBy(g => g.activeInHierarchy ? 0 : 1).ToList();
        if (found.Count < n)
            throw new ArgumentException("no object named " + name + (n > 1 ? " #" + n : ""));
        return found[n - 1];
    }

    static string Tree(GameObject root)
    {
        StringBuilder sb = new StringBuilder();
        IEnumerable<GameObject> roots = root != null ? new[] { root } : All().Where(g => g.transform.parent == null);
        foreach (GameObject g in roots)
            Print(sb, g.transform, 0);
        return sb.ToString().TrimEnd();
    }

    static void Print(StringBuilder sb, Transform t, int depth)
    {
        if (!t.gameObject.activeSelf)
            return;
        sb.Append(' ', depth * 2).Append(t.name);
        Text text = t.GetComponent<Text>();
        if (text != null && !string.IsNullOrEmpty(text.text))
            sb.Append(" \"").Append(text.text).Append('"');
        Toggle toggle = t.GetComponent<Toggle>();
        if (toggle != null)
            sb.Append(toggle.isOn ? " [on]" : " [off]");
        if (t.GetComponent<Button>() != null)
            sb.Append(" [button]");
        RawImage image = t.GetComponent<RawImage>();
        if (image != null && image.texture != null)
            sb.Append(" <").Append(image.texture.name).Append('>');
        sb.AppendLine();
        foreach (Transform child in t)
            Print(sb, child, depth + 1);
    }

    static string Call(GameObject go, string method, string[] args)
    {
        foreach (Component c in go.mComponents)
        {
            MethodInfo m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length >= args.Length
                && x.GetParameters().Count(p => !p.IsOptional) <= args.Length);
            if (m == null)
                continue;
            // A parameter left out takes its default, as a scene button wired with no argument.
            object[] values = m.GetParameters().Select((p, i) => i >= args.Length ? p.DefaultValue : p.ParameterType.IsEnum
                ? Enum.Parse(p.ParameterType, args[i])
                : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            object result = m.Invoke(c, values);
            Engine.Frame();
            return "called " + c.GetType().Name + "." + method + (result != null ? " -> " + result : "");
        }
        throw new ArgumentException("no public method " + method + " with " + args.Length + " arguments on " + go.name);
    }

    /// <summary>
    /// Sends a pointer event to the nearest handler on the object or above it, as Unity's event
    /// system does.
    /// </summary>
    static bool Send<T>(GameObject go, Action<T> send)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T[] handlers = t.gameObject.mComponents.OfType<T>().ToArray();
            if (handlers.Length == 0)
                continue;
            foreach (T h in handlers)
                send(h);
            return true;
        }
        return false;
    }

    static string Click(GameObject go)
    {
        PointerEventData e = new PointerEventData { position = Where(go) };
        if (!Send<IPointerClickHandler>(go, h => h.OnPointerClick(e)))
            throw new ArgumentException(go.name + " has no button or toggle");
        Engine.Frame();
        Toggle toggle = go.GetComponent<Toggle>();
        return "clicked " + go.name + (toggle != null ? (toggle.isOn ? " [on]" : " [off]") : "");
    }

    /// <summary>
    /// Presses the object, holds it half a second, drags it to the screen point over half a second
    /// (as a hand does) and releases it.
    /// </summary>
    static string Drag(GameObject go, Vector2 to)
    {
        Vector2 from = Where(go);
        PointerEventData e = new PointerEventData { position = from };
        Press(go, e, true);
        Engine.Run(0.6f);
        Send<IBeginDragHandler>(go, h => h.OnBeginDrag(e));
        for (int i = 1; i <= 30; i++)
        {
            e.position = from + (to - from) * (i / 30f);
            Input.mousePosition = e.position;
            Send<IDragHandler>(go, h => h.OnDrag(e));
            Engine.Frame();
        }
        Send<IEndDragHandler>(go, h => h.OnEndDrag(e));
        Press(go, e, false);
        Engine.Run(0.5f);
        return "dragged " + go.name + " from " + from + " to " + to;
    }

    /// <summary>
    /// Holds the mouse button on the object and turns the mouse wheel by delta for one frame.
    /// </summary>
    static string Wheel(GameObject go, float delta)
    {
        PointerEventData e = new PointerEventData { position = Where(go) };
        Press(go, e, true);
        Input.SetAxis("Mouse ScrollWheel", delta);
        Engine.Frame();
        Input.SetAxis("Mouse ScrollWheel", 0);
        Press(go, e, false);
        Engine.Frame();
        return "turned the wheel by " + delta + " on " + go.name;
    }

    /// <summary>
    /// Presses or releases the mouse button at the event's position on the object.
    /// </summary>
    static void Press(GameObject go, PointerEventData e, bool down)
    {
        Input.mousePosition = e.position;
        Input.SetMouseButton(0, down);
        if (down)
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(e));
        else
            Send<IPointerUpHandler>(go, h => h.OnPointerUp(e));
    }

    /// <summary>
    /// Screen position through the camera that draws the object: the game camera for the board,
    /// the UI camera for the rest.
    /// </summary>
    public static Vector2 Where(GameObject go)
    {
        Camera cam = Under(go.transform, "UIBoard") ? UIControl.gUIControl.gameCamera : Camera.main;
        return cam.WorldToScreenPoint(go.transform.position);
    }
}

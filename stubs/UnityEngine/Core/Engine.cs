// Stand-in for the Unity player loop (UnityEngine.Engine is the host's handle on it), coroutines and their
// yield instructions, Time, Screen and Input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host loop. A frame is 1/60 s of game time: Start for new behaviours, one FixedUpdate step, Update,
    /// coroutines, LateUpdate, OnPostRender on each camera, end-of-frame coroutines, then pending Destroys.
    /// Objects and behaviours run in creation order. Exceptions in game code are printed and the loop goes on.
    /// </summary>
    public static class Engine
    {
        internal enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnPostRender, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit }

        internal static readonly List<GameObject> sObjects = new List<GameObject>();
        internal static readonly List<Behaviour> sBehaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        static readonly List<Object> sPending = new List<Object>();
        static readonly Dictionary<Type, MethodInfo[]> sMessages = new Dictionary<Type, MethodInfo[]>();
        internal static long sFrame;

        internal static double Now => sFrame / 60.0;

        public static void Frame()
        {
            sFrame++;
            Behaviour[] list = sBehaviours.ToArray();
            foreach (Behaviour b in list)
            {
                if (b.mOn && !b.mStarted)
                {
                    b.mStarted = true;
                    Send(b, Msg.Start);
                }
            }
            // Exactly one FixedUpdate step runs each frame. Unity runs as many steps as the
            // elapsed fixed timesteps call for, which can be zero or several.
            Each(list, Msg.FixedUpdate);
            Resume(Phase.Fixed);
            Each(list, Msg.Update);
            Resume(Phase.Update);
            Each(list, Msg.LateUpdate);
            foreach (Behaviour b in list)
            {
                if (b is Camera c && c.mOn)
                {
                    c.Render();
                }
            }
            Resume(Phase.EndOfFrame);
            DestroyPending();
        }

        /// <summary>Runs frames for that much game time.</summary>
        public static void Run(float seconds)
        {
            for (long n = (long)Math.Ceiling(seconds * 60.0 - 1e-3); n > 0; n--)
            {
                Frame();
            }
        }

        /// <summary>Destroys every object (OnDisable, OnDestroy) and resets time and input.</summary>
        public static void Reset()
        {
            for (int pass = 0; pass < 3 && sObjects.Count > 0; pass++)
            {
                foreach (GameObject go in sObjects.ToArray())
                {
                    if (!go.mDestroyed && go.transform.mParent == null)
                    {
                        DestroyNow(go);
                    }
                }
                sObjects.RemoveAll(g => g.mDestroyed);
            }
            foreach (GameObject go in sObjects)
            {
                go.mDestroyed = true;
                go.mComponents.ForEach(c => c.mDestroyed = true);
            }
            sObjects.Clear();
            sBehaviours.Clear();
            sCoroutines.Clear();
            sPending.Clear();
            sFrame = 0;
            Input.Reset();
            Random.InitState(0);
        }

        /// <summary>Sends OnApplicationPause(paused) to the behaviours of active objects.</summary>
        public static void Pause(bool paused) => SendAll(Msg.OnApplicationPause, paused);

        /// <summary>Sends OnApplicationQuit and saves PlayerPrefs.</summary>
        public static void Quit()
        {
            SendAll(Msg.OnApplicationQuit, null);
            PlayerPrefs.Save();
        }

        static void SendAll(Msg msg, object arg)
        {
            foreach (Behaviour b in sBehaviours.ToArray())
            {
                if (b.mAwoken && !b.mDestroyed && b.gameObject.activeInHierarchy)
                {
                    Send(b, msg, arg);
                }
            }
        }

        static void Each(Behaviour[] list, Msg msg)
        {
            foreach (Behaviour b in list)
            {
                if (b.mOn && b.mStarted && b.mMessages[(int)msg] != null)
                {
                    Send(b, msg);
                }
            }
        }

        /// <summary>The message methods a type declares, private ones of base classes included.</summary>
        internal static MethodInfo[] Messages(Type type)
        {
            if (!sMessages.TryGetValue(type, out MethodInfo[] found))
            {
                string[] names = Enum.GetNames<Msg>();
                found = new MethodInfo[names.Length];
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (int i = 0; i < names.Length; i++)
                {
                    for (Type t = type; t != null && found[i] == null; t = t.BaseType)
                    {
                        found[i] = (i == (int)Msg.OnApplicationPause ? t.GetMethod(names[i], flags, null, new[] { typeof(bool) }, null) : null)
                            ?? t.GetMethod(names[i], flags, null, Type.EmptyTypes, null);
                    }
                }
                sMessages[type] = found;
            }
            return found;
        }

        internal static void Send(Behaviour b, Msg msg, object arg = null)
        {
            MethodInfo m = b.mMessages[(int)msg];
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, msg == Msg.OnApplicationPause && m.GetParameters().Length == 1 ? new[] { arg } : null, null);
            }
            catch (Exception e)
            {
                Log(e);
            }
        }

        /// <summary>
        /// Errors go to standard error, whereas Unity writes them to its own log.
        /// </summary>
        internal static void Log(Exception e) => Console.Error.WriteLine(e);

        // ---- activation ----

        /// <summary>Brings a tree's behaviours in line with its active state: Awake, OnEnable, OnDisable.</summary>
        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
            {
                if (c is Behaviour b)
                {
                    Refresh(b);
                }
            }
            foreach (Transform child in go.transform.mChildren.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void Refresh(Behaviour b)
        {
            if (b.mDestroyed || b.mDestroying)
            {
                return;
            }
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b.mAwoken)
            {
                b.mAwoken = true;
                Send(b, Msg.Awake);
                active = b.gameObject.activeInHierarchy;
            }
            bool on = active && b.enabled && !b.mDestroyed;
            if (on != b.mOn)
            {
                b.mOn = on;
                Send(b, on ? Msg.OnEnable : Msg.OnDisable);
            }
            if (!active && b is MonoBehaviour mb && sCoroutines.Count > 0)
            {
                mb.StopAllCoroutines();
            }
        }

        // ---- destruction ----

        internal static void Destroy(Object o)
        {
            // Destroying a Transform is silently ignored here, while Unity logs an error for it.
            // Other objects wait for the end of the frame, as they do with Unity's Destroy.
            if (!(o is null) && !o.mDestroyed && !o.mDestroying && !(o is Transform))
            {
                o.mDestroying = true;
                sPending.Add(o);
            }
        }

        static void DestroyPending()
        {
            for (int i = 0; i < sPending.Count; i++)
            {
                DestroyNow(sPending[i]);
            }
            sPending.Clear();
            sObjects.RemoveAll(g => g.mDestroyed);
            sBehaviours.RemoveAll(b => b.mDestroyed);
        }

        static void DestroyNow(Object o)
        {
            if (o.mDestroyed)
            {
                return;
            }
            if (o is GameObject go)
            {
                var tree = new List<GameObject>();
                Collect(go, tree);
                foreach (GameObject g in tree)
                {
                    g.mDestroying = true;
                    g.mComponents.ForEach(c => Disable(c));
                }
                foreach (GameObject g in tree)
                {
                    g.mComponents.ForEach(c => Finish(c));
                    g.mDestroyed = true;
                }
                go.transform.mParent?.mChildren.Remove(go.transform);
                go.transform.mParent = null;
            }
            else if (o is Component c)
            {
                Disable(c);
                Finish(c);
                c.gameObject.mComponents.Remove(c);
            }
            o.mDestroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.mChildren)
            {
                Collect(child.gameObject, tree);
            }
        }

        static void Disable(Component c)
        {
            c.mDestroying = true;
            if (c is Behaviour b && b.mOn)
            {
                b.mOn = false;
                Send(b, Msg.OnDisable);
            }
            (c as MonoBehaviour)?.StopAllCoroutines();
        }

        static void Finish(Component c)
        {
            if (c is Behaviour b && b.mAwoken)
            {
                Send(b, Msg.OnDestroy);
            }
            c.mDestroyed = true;
        }

        // ---- coroutines ----

        internal enum Phase { Update, Fixed, EndOfFrame }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, bool nested)
        {
            var c = new Coroutine { mOwner = owner, mRoutine = routine, mNested = nested };
            sCoroutines.Add(c);
            c.Step();
            return c;
        }

        static void Resume(Phase phase)
        {
            if (sCoroutines.Count == 0)
            {
                return;
            }
            foreach (Coroutine c in sCoroutines.ToArray())
            {
                if (c.mOwner.mDestroyed)
                {
                    c.Stop();
                }
                else if (!c.mDone && c.Ready(phase))
                {
                    c.Step();
                }
            }
            sCoroutines.RemoveAll(c => c.mDone);
        }
    }

    public class YieldInstruction { }

    /// <summary>A running coroutine; a coroutine that yields it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal bool mNested, mDone;
        object mWait;
        long mYieldFrame;
        double mResumeAt;
        Coroutine mWaiter;

        internal bool Ready(Engine.Phase phase)
        {
            switch (mWait)
            {
                case Coroutine _:
                    return false;
                case WaitForFixedUpdate _:
                    return phase == Engine.Phase.Fixed;
                case WaitForEndOfFrame _:
                    return phase == Engine.Phase.EndOfFrame;
                case CustomYieldInstruction custom:
                    return phase == Engine.Phase.Update && !custom.keepWaiting;
                default:
                    return phase == Engine.Phase.Update && Engine.sFrame > mYieldFrame && Engine.Now >= mResumeAt - 1e-9;
            }
        }

        /// <summary>Runs the routine to its next yield; an exception is printed and ends the coroutine.</summary>
        internal void Step()
        {
            while (!mDone)
            {
                object current;
                try
                {
                    if (!mRoutine.MoveNext())
                    {
                        End();
                        return;
                    }
                    current = mRoutine.Current;
                }
                catch (Exception e)
                {
                    Engine.Log(e);
                    End();
                    return;
                }
                if (mDone)
                {
                    return;
                }
                if (current is IEnumerator inner && !(current is CustomYieldInstruction))
                {
                    current = Engine.Start(mOwner, inner, true);
                }
                if (current is Coroutine child)
                {
                    if (child.mDone)
                    {
                        continue;
                    }
                    child.mWaiter = this;
                }
                mWait = current;
                mYieldFrame = Engine.sFrame;
                mResumeAt = current is WaitForSeconds w ? Engine.Now + w.mSeconds : 0;
                return;
            }
        }

        void End()
        {
            mDone = true;
            if (mWaiter != null && !mWaiter.mDone && mWaiter.mWait == this)
            {
                mWaiter.Step();
            }
        }

        /// <summary>Stops this coroutine and a nested enumerator it waits for; whoever waits for it waits on.</summary>
        internal void Stop()
        {
            mDone = true;
            if (mWait is Coroutine child && child.mNested)
            {
                child.Stop();
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;

        public WaitForSeconds(float seconds)
        {
            mSeconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>A coroutine that yields one waits while keepWaiting is true (checked once a frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    /// <summary>Game time: it advances 1/60 s a frame, only while the host runs frames.</summary>
    public static class Time
    {
        public static float time => (float)Engine.Now;
        /// <summary>
        /// Fixed here. In Unity, deltaTime is the measured length of the last frame and varies.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        /// <summary>
        /// Follows game time here, so it stands still while no frames run. Unity's value counts
        /// real time since startup.
        /// </summary>
        public static float realtimeSinceStartup => (float)Engine.Now;
        public static int frameCount => (int)Engine.sFrame;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes. Unity reports the actual screen or window size.
        /// </summary>
        public static int width => 720;
        public static int height => 1280;
    }

    public struct Touch
    {
        public Vector2 position;
    }

    /// <summary>Pointer and keys as the host sets them; there is no touch screen (touchCount 0).</summary>
    public static class Input
    {
        static readonly bool[] sButtons = new bool[3];
        static readonly Dictionary<string, float> sAxes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> sKeys = new HashSet<KeyCode>();

        /// <summary>
        /// Settable so the host can move the pointer. Unity's mousePosition is read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static int touchCount => 0;

        public static bool GetMouseButton(int button) => sButtons[button];
        /// <summary>
        /// SetMouseButton, SetAxis and SetKeyDown are not part of Unity's Input. They let the host
        /// feed input in.
        /// </summary>
        public static void SetMouseButton(int button, bool down) => sButtons[button] = down;
        public static float GetAxis(string axisName) => sAxes.TryGetValue(axisName, out float v) ? v : 0f;
        public static void SetAxis(string axisName, float value) => sAxes[axisName] = value;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        /// <summary>True in the frames while the host holds the key pressed.</summary>
        public static bool GetKeyDown(KeyCode key) => sKeys.Contains(key);
        /// <summary>
        /// A key stays down until it is set up again, so GetKeyDown reads true in every frame of
        /// the hold. Unity's is true only in the frame the press began.
        /// </summary>
        public static void SetKeyDown(KeyCode key, bool down) { if (down) sKeys.Add(key); else sKeys.Remove(key); }

        internal static void Reset()
        {
            Array.Clear(sButtons);
            sAxes.Clear();
            sKeys.Clear();
            mousePosition = Vector3.zero;
        }
    }
}

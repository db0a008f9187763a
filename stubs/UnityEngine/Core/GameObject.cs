// Stand-in for UnityEngine.GameObject, Component, Behaviour and MonoBehaviour: the scene graph and the
// life cycle hooks the host loop (Engine) drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// A GameObject starts with a Transform; AddComponent&lt;RectTransform&gt;() swaps it for a RectTransform
    /// (keeping parent, children and local values), which is how the player builds UI objects.
    /// </summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> mComponents = new List<Component>();
        [NonSerialized] internal bool mActiveSelf = true;
        [NonSerialized] Transform mTransform;

        /// <summary>
        /// Any number is stored. Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any tag string is accepted here, while Unity throws when the tag is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name) : this(name, typeof(Transform)) { }

        internal GameObject(string name, Type transformType)
        {
            this.name = name;
            mTransform = (Transform)Attach((Component)Activator.CreateInstance(transformType, true));
            Engine.sObjects.Add(this);
        }

        public Transform transform => mTransform;
        public GameObject gameObject => this;
        public bool activeSelf => mActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = mTransform; t != null; t = t.mParent)
                {
                    if (!t.mGameObject.mActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf != value)
            {
                mActiveSelf = value;
                Engine.Refresh(this);
            }
        }

        internal Component Attach(Component c)
        {
            c.mGameObject = this;
            mComponents.Add(c);
            if (c is Behaviour b)
            {
                Engine.sBehaviours.Add(b);
            }
            return c;
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return type.IsInstanceOfType(mTransform) ? mTransform : ReplaceTransform(type);
            }
            Component c = Attach((Component)Activator.CreateInstance(type, true));
            if (c is Behaviour b)
            {
                Engine.Refresh(b);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        Transform ReplaceTransform(Type type)
        {
            Transform old = mTransform, t = (Transform)Activator.CreateInstance(type, true);
            t.mGameObject = this;
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            t.mParent = old.mParent;
            t.mChildren.AddRange(old.mChildren);
            foreach (Transform child in t.mChildren)
            {
                child.mParent = t;
            }
            if (t.mParent != null)
            {
                t.mParent.mChildren[t.mParent.mChildren.IndexOf(old)] = t;
            }
            old.mDestroyed = true;
            mComponents[0] = mTransform = t;
            return t;
        }

        public Component GetComponent(Type type) => mComponents.Find(type.IsInstanceOfType);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.mComponents)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            foreach (Transform child in go.mTransform.mChildren)
            {
                Collect(child.mGameObject, includeInactive, found);
            }
        }

        /// <summary>The first active object of that name, in creation order.</summary>
        public static GameObject Find(string name) => Engine.sObjects.Find(g => !g.mDestroyed && g.name == name && g.activeInHierarchy);
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject mGameObject;

        public GameObject gameObject => mGameObject;
        public Transform transform => mGameObject?.transform;

        public override string name { get => mGameObject?.name; set => mGameObject.name = value; }

        public T GetComponent<T>() => mGameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => mGameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => mGameObject.GetComponentsInChildren<T>(includeInactive);

        /// <summary>The first component of type T on this object or up its parent chain.</summary>
        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too, while Unity's GetComponentInParent without
            // arguments skips components on inactive objects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }
    }

    /// <summary>A component that can be enabled; the host loop sends it the life cycle messages it declares.</summary>
    public class Behaviour : Component
    {
        bool mEnabled = true;
        [NonSerialized] internal bool mAwoken, mOn, mStarted;
        [NonSerialized] internal readonly MethodInfo[] mMessages;

        public Behaviour()
        {
            mMessages = Engine.Messages(GetType());
        }

        public bool enabled
        {
            get => mEnabled;
            set
            {
                if (mEnabled != value)
                {
                    mEnabled = value;
                    if (gameObject != null)
                    {
                        Engine.Refresh(this);
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine to its first yield now; as in Unity an inactive object starts none.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.Start(this, routine, false);
        }

        public void StopCoroutine(Coroutine routine) => routine?.Stop();

        /// <summary>Stops the coroutine running that very enumerator (a new enumerator stops nothing).</summary>
        public void StopCoroutine(IEnumerator routine) => Engine.sCoroutines.Find(c => c.mOwner == this && c.mRoutine == routine && !c.mDone)?.Stop();

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.sCoroutines)
            {
                if (c.mOwner == this)
                {
                    c.Stop();
                }
            }
        }
    }
}

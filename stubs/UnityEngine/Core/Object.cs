// Stand-in for UnityEngine.Object: name, Instantiate (a deep copy of a GameObject tree with the references
// inside the tree remapped to the copies), Destroy (at the end of the frame), and "destroyed == null".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] string mName;
        [NonSerialized] internal bool mDestroyed, mDestroying;

        public virtual string name { get => mName; set => mName = value; }

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.mDestroyed, bNull = b is null || b.mDestroyed;
            return aNull || bNull ? aNull == bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o is null) && !o.mDestroyed;

        // Without a parent the copy is a root at the original's world position and rotation; with one it
        // keeps its local values under that parent, as in Unity. Its Awake/OnEnable run before it returns.
        public static Object Instantiate(Object original) => Clone(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        public static void Destroy(Object obj) => Engine.Destroy(obj);

        /// <summary>There is one scene that is never unloaded, so every object already lives on.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        // ---- the copier ----
        static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();

        static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                Object asset = (Object)original.MemberwiseClone();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<Component>();
            GameObject copy = CopyObjects(source, map, pairs);
            copy.name = source.name + "(Clone)";
            foreach (Component c in pairs)
            {
                CopyFields(c, map[c], map);
            }
            if (parent != null)
            {
                copy.transform.Attach(parent);
            }
            else
            {
                copy.transform.position = source.transform.position;
                copy.transform.rotation = source.transform.rotation;
            }
            Engine.Refresh(copy);
            return (Object)map[original];
        }

        static GameObject CopyObjects(GameObject source, Dictionary<object, object> map, List<Component> pairs)
        {
            var go = new GameObject(source.name, source.transform.GetType());
            go.layer = source.layer;
            go.tag = source.tag;
            go.mActiveSelf = source.mActiveSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            pairs.Add(source.transform);
            for (int i = 1; i < source.mComponents.Count; i++)
            {
                Component c = source.mComponents[i];
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                pairs.Add(c);
            }
            foreach (Transform child in source.transform.mChildren)
            {
                CopyObjects(child.gameObject, map, pairs).transform.Attach(go.transform);
            }
            return go;
        }

        /// <summary>Copies every instance field up to (not including) Component, except [NonSerialized] ones.</summary>
        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
            {
                if (TryConvert(f.GetValue(source), map, out object value))
                {
                    f.SetValue(target, value);
                }
            }
        }

        static FieldInfo[] Fields(Type type)
        {
            if (!sFields.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsDefined(typeof(NonSerializedAttribute), false))
                        {
                            list.Add(f);
                        }
                    }
                }
                sFields[type] = fields = list.ToArray();
            }
            return fields;
        }

        /// <summary>
        /// The copy's value: Objects in the tree map to their copies (others are kept), lists and arrays are
        /// new with their items converted, [Serializable] classes of the game or stand-ins are copied field
        /// by field, delegates are re-bound to the copy of their target. Other classes (Dictionary, plain
        /// classes) are not copied, as Unity does not serialize them: the copy keeps its own value.
        /// </summary>
        static bool TryConvert(object value, Dictionary<object, object> map, out object result)
        {
            result = value;
            if (value is null || value is string || value.GetType().IsValueType)
            {
                return true;
            }
            if (map.TryGetValue(value, out object mapped))
            {
                result = mapped;
                return true;
            }
            Type type = value.GetType();
            if (value is Object)
            {
                return true;
            }
            if (value is Delegate d)
            {
                Delegate rebound = null;
                foreach (Delegate one in d.GetInvocationList())
                {
                    rebound = Delegate.Combine(rebound, one.Target != null && map.TryGetValue(one.Target, out object t)
                        ? Delegate.CreateDelegate(type, t, one.Method) : one);
                }
                result = rebound;
                return true;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    TryConvert(array.GetValue(i), map, out object item);
                    copy.SetValue(item, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object one in (IList)value)
                {
                    TryConvert(one, map, out object item);
                    copy.Add(item);
                }
                result = copy;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("System"))
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                CopyFields(value, copy, map);
                result = copy;
                return true;
            }
            return false;
        }
    }
}

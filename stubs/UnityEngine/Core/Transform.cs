// Stand-in for UnityEngine.Transform and RectTransform: parent and children in sibling order, local values,
// and world values computed through the parent chain (world = parent's position, rotation, scale applied to local).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform mParent;
        [NonSerialized] internal readonly List<Transform> mChildren = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => mParent == null ? localPosition : mParent.TransformPoint(localPosition);
            set => localPosition = mParent == null ? value : mParent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => mParent == null ? localRotation : mParent.rotation * localRotation;
            set => localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value;
        }

        public Vector3 lossyScale => mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
            return mParent == null ? v : mParent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (mParent != null)
            {
                p = mParent.InverseTransformPoint(p);
            }
            return Divide(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
        }

        /// <summary>A zero scale has no inverse; that axis gives 0.</summary>
        static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public Transform parent
        {
            get => mParent;
            set => SetParent(value);
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Attach(parent);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = parent == null ? scale : Divide(scale, parent.lossyScale);
            }
            Engine.Refresh(mGameObject);
        }

        /// <summary>Moves this under parent (last sibling) with no other change.</summary>
        internal void Attach(Transform parent)
        {
            for (Transform t = parent; t != null; t = t.mParent)
            {
                if (t == this)
                {
                    return;
                }
            }
            mParent?.mChildren.Remove(this);
            mParent = parent;
            parent?.mChildren.Add(this);
        }

        public int childCount => mChildren.Count;

        public Transform GetChild(int index) => mChildren[index];

        /// <summary>
        /// A transform with no parent always gives 0 here, unlike Unity, which gives its place
        /// among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => mParent == null ? 0 : mParent.mChildren.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (mParent != null)
            {
                mParent.mChildren.Remove(this);
                mParent.mChildren.Insert(Math.Clamp(index, 0, mParent.mChildren.Count), this);
            }
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>foreach over the children (a snapshot, so the loop may move or destroy them).</summary>
        public IEnumerator GetEnumerator() => mChildren.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        /// <summary>The local x and y; no anchors are modelled.</summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}

// Stand-in for Unity's Transform and RectTransform: parent chain, local and world position/rotation/scale, siblings.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        protected internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = value;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Vector3 position
        {
            get => parentT == null ? m_LocalPosition : parentT.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? m_LocalRotation : Rot.Mul(parentT.rotation, m_LocalRotation);
            set => m_LocalRotation = parentT == null ? value : Rot.Mul(Rot.Inverse(parentT.rotation), value);
        }

        public Vector3 eulerAngles
        {
            get => Rot.ToEuler(rotation);
            set => rotation = Rot.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => Rot.ToEuler(m_LocalRotation);
            set => m_LocalRotation = Rot.Euler(value);
        }

        public Transform parent
        {
            get => parentT;
            set => SetParent(value, true);
        }

        /// <summary>
        /// Parent scales multiply axis by axis and ignore rotation, so under a rotated parent the
        /// result differs from Unity's, which derives the value from the full world matrix.
        /// </summary>
        public Vector3 lossyScale => parentT == null ? m_LocalScale : Rot.Scale(parentT.lossyScale, m_LocalScale);
        public Transform root => parentT == null ? this : parentT.root;
        public int childCount => children.Count;
        private List<Transform> Siblings => parentT != null ? parentT.children : World.roots;
        public Vector3 TransformPoint(Vector3 point) => Up(Rot.Apply(m_LocalRotation, Rot.Scale(m_LocalScale, point)) + m_LocalPosition);
        public Vector3 InverseTransformPoint(Vector3 point) => Rot.Unscale(Rot.Apply(Rot.Inverse(m_LocalRotation), Down(point) - m_LocalPosition), m_LocalScale);
        private Vector3 Up(Vector3 v) => parentT == null ? v : parentT.TransformPoint(v);
        private Vector3 Down(Vector3 v) => parentT == null ? v : parentT.InverseTransformPoint(v);
        public void SetParent(Transform parent) => SetParent(parent, true);
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, whereas Unity
        /// throws a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => Siblings.IndexOf(this);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));
        public void Rotate(Vector3 eulers) => m_LocalRotation = Rot.Mul(m_LocalRotation, Rot.Euler(eulers));
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        /// <summary>worldPositionStays keeps the world position, rotation and scale; false keeps the local values.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentT))
            {
                return;
            }

            for (Transform t = parent; t != null; t = t.parentT)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot parent " + name + " under its own child");
                    return;
                }
            }

            Vector3 p = position;
            Quaternion r = rotation;
            Vector3 s = lossyScale;
            bool wasLive = go.IsLive;
            Siblings.Remove(this);
            parentT = parent;
            Siblings.Add(this);
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
                localScale = parent == null ? s : Rot.Unscale(s, parent.lossyScale);
            }

            World.version++;
            World.LiveChanged(go, wasLive);
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = Siblings;
            siblings.Remove(this);
            siblings.Insert(Math.Clamp(index, 0, siblings.Count), this);
            World.version++;
        }

        /// <summary>Finds a child by name, or by a path of names such as "Panel/Button".</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => c.go.name == part);
                if (t == null)
                {
                    return null;
                }
            }

            return t;
        }

        internal virtual void CopyFrom(Transform source)
        {
            m_LocalPosition = source.m_LocalPosition;
            m_LocalRotation = source.m_LocalRotation;
            m_LocalScale = source.m_LocalScale;
        }
    }

    /// <summary>anchoredPosition is localPosition's x and y.</summary>
    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// This value is only stored. Unlike Unity, no rect, anchors or pivot are computed from it,
        /// and it moves nothing.
        /// </summary>
        public Vector2 sizeDelta { get; set; }

        public Vector2 anchoredPosition
        {
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }

        internal override void CopyFrom(Transform source)
        {
            base.CopyFrom(source);
            sizeDelta = (source as RectTransform)?.sizeDelta ?? sizeDelta;
        }
    }

    /// <summary>Quaternion and scale arithmetic for the transforms (Unity's Euler order: z, then x, then y).</summary>
    internal static class Rot
    {
        internal static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            return n == 0 ? q : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        internal static Vector3 Apply(Quaternion q, Vector3 v)
        {
            float tx = 2 * (q.y * v.z - q.z * v.y);
            float ty = 2 * (q.z * v.x - q.x * v.z);
            float tz = 2 * (q.x * v.y - q.y * v.x);
            return new Vector3(
                v.x + q.w * tx + q.y * tz - q.z * ty,
                v.y + q.w * ty + q.z * tx - q.x * tz,
                v.z + q.w * tz + q.x * ty - q.y * tx);
        }

        internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        internal static Vector3 Unscale(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        internal static Quaternion Euler(Vector3 degrees)
        {
            Quaternion Axis(float deg, int axis)
            {
                double half = deg * Math.PI / 360;
                float s = (float)Math.Sin(half);
                return new Quaternion(axis == 0 ? s : 0, axis == 1 ? s : 0, axis == 2 ? s : 0, (float)Math.Cos(half));
            }

            return Mul(Mul(Axis(degrees.y, 1), Axis(degrees.x, 0)), Axis(degrees.z, 2));
        }

        internal static Vector3 ToEuler(Quaternion q)
        {
            double m02 = 2 * (q.x * q.z + q.w * q.y), m22 = 1 - 2 * (q.x * q.x + q.y * q.y);
            double m10 = 2 * (q.x * q.y + q.w * q.z), m11 = 1 - 2 * (q.x * q.x + q.z * q.z);
            double m12 = 2 * (q.y * q.z - q.w * q.x);
            double x = Math.Asin(Math.Clamp(-m12, -1, 1));
            double y, z;
            if (Math.Abs(m12) < 0.99999)
            {
                y = Math.Atan2(m02, m22);
                z = Math.Atan2(m10, m11);
            }
            else
            {
                y = Math.Atan2(-(2 * (q.x * q.z - q.w * q.y)), 1 - 2 * (q.y * q.y + q.z * q.z));
                z = 0;
            }

            float Deg(double rad)
            {
                double d = rad * 180 / Math.PI % 360;
                return (float)(d < -1e-4 ? d + 360 : Math.Max(d, 0));
            }

            return new Vector3(Deg(x), Deg(y), Deg(z));
        }
    }
}

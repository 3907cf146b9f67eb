// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform, translation and scale only; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Vector3 lossyScale => parentTransform is null ? localScale : Mul(parentTransform.lossyScale, localScale);

        public Transform parent { get => parentTransform; set => SetParent(value, true); }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 world = position, scale = lossyScale;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            if (!worldPositionStays) return;
            position = world;
            localScale = parent is null ? scale : Div(scale, parent.lossyScale);
        }

        // Direct children by name; a "a/b" path walks down.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (var part in name.Split('/'))
            {
                t = t.children.Find(c => c.gameObject.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public void Translate(Vector3 translation) => position += translation;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public Vector3 TransformPoint(Vector3 point)
        {
            var p = Mul(point, localScale) + localPosition;
            return parentTransform is null ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = parentTransform is null ? point : parentTransform.InverseTransformPoint(point);
            return Div(p - localPosition, localScale);
        }

        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(D(a.x, b.x), D(a.y, b.y), D(a.z, b.z));
        static float D(float a, float b) => b == 0 ? 0 : a / b;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            // In Unity anchoredPosition is measured from the anchors' reference point. Here it is
            // just the x and y of localPosition.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>
        /// Unity's rect also depends on the pivot and, for stretched anchors, on the parent's size.
        /// Here it is always sizeDelta centred on the origin.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}

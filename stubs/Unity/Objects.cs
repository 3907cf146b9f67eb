// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and cloning; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        // Deferred to the end of the frame (Engine.Step); null is ignored.
        public static void Destroy(Object obj) { if (!(obj is null)) Engine.QueueDestroy(obj); }

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, false, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, false, default);
        /// <summary>
        /// The rotation is ignored here, and the position becomes the clone's localPosition, which
        /// is its world position since it has no parent. Unity applies the rotation as well.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Clone(original, null, true, position);

        // Components of the type on active objects, in creation order.
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var g in Engine.objects)
                if (g.activeInHierarchy) foreach (var c in g.components) if (type.IsInstanceOfType(c)) found.Add(c);
            return found.ToArray();
        }

        // Like Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal string scene;
        readonly RectTransform rectTransform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            scene = SceneManager.SceneForNewObjects;
            // In this stub every GameObject gets a RectTransform, while in Unity a plain
            // GameObject has a Transform, not a RectTransform.
            rectTransform = new RectTransform();
            Attach(rectTransform);
            Engine.objects.Add(this);
        }

        public Transform transform => rectTransform;
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (rectTransform.parent is null || rectTransform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (!value) Engine.StopCoroutinesUnder(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return rectTransform;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        internal void Attach(Component c) { c.go = this; components.Add(c); }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        // Active objects only, in creation order.
        public static GameObject Find(string name)
        {
            foreach (var g in Engine.objects)
                if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go?.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && !(go is null) && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public static void print(object message) => Debug.Log(message);
    }

    // Deep copy of a GameObject tree for Instantiate.
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static T Clone<T>(T original, Transform parent, bool placed, Vector3 position) where T : Object
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Unity can instantiate any Object, such as a ScriptableObject, but this stub throws
            // for anything that is not a GameObject or a Component.
            if (source is null) throw new ArgumentException("Only a GameObject or a Component can be instantiated.");
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, map);
            copy.name = source.name + " (Clone)";
            var t = copy.transform;
            if (placed) t.localPosition = position;
            else if (parent is null) t.localPosition = source.transform.position;
            if (!(parent is null)) t.SetParent(parent, false);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name) { active = src.active };
            map[src] = dst;
            var s = (RectTransform)src.transform;
            var d = (RectTransform)dst.transform;
            map[s] = d;
            d.localPosition = s.localPosition;
            d.localScale = s.localScale;
            d.sizeDelta = s.sizeDelta;
            d.anchorMin = s.anchorMin;
            d.anchorMax = s.anchorMax;
            foreach (var c in src.components)
                if (!(c is Transform)) map[c] = dst.AddComponent(c.GetType());
            foreach (var child in s.children) CloneTree(child.gameObject, map).transform.SetParent(d, false);
            return dst;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            // Engine bookkeeping on Object, Component and MonoBehaviour stays the clone's own.
            for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
                if (type != typeof(MonoBehaviour))
                    foreach (var f in type.GetFields(Fields)) f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var m) ? m : o;
                case UnityEvent e:
                    return e.CloneWith(d => d.Target is Object o && map.TryGetValue(o, out var t) ? Delegate.CreateDelegate(d.GetType(), t, d.Method) : d);
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Remap(arr.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(Remap(item, map));
                    return copy;
                default:
                    return value;
            }
        }
    }
}

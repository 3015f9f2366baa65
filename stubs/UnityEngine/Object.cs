// Stand-in for Unity's engine objects (engine not available here): Object (null-on-destroy, Instantiate
// that clones a whole hierarchy and remaps inner references, Destroy, FindObject(s)OfType), GameObject,
// Component, Behaviour, MonoBehaviour, Transform and RectTransform. Lifecycle calls go through FrameLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Marks engine bookkeeping fields that Instantiate must not copy.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class BookkeepingAttribute : Attribute { }

    public class Object
    {
        [Bookkeeping] internal string _name = "";
        [Bookkeeping] internal bool destroyed;

        public string name
        {
            get => this is Component c ? c.go?._name : _name;
            set { if (this is Component c) c.go._name = value; else _name = value; }
        }

        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is Object x ? this == x : o is null && destroyed;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static T Instantiate<T>(T original) where T : Object
        {
            if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.go;
            if (src is null)
            {
                var o = (Object)original.MemberwiseClone();
                o._name = original._name + "(Clone)";
                return (T)o;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            var root = CloneTree(src, null, map, pairs);
            root._name += "(Clone)";
            // Copies every instance field not marked Bookkeeping, private and unserialized ones
            // too, onto clones built without running constructors or field initializers; Unity
            // copies only serialized fields. Only direct references and one-dimensional arrays are
            // pointed at the clones, so a reference held in a List still points into the original
            // hierarchy, unlike in Unity.
            foreach (var (from, to) in pairs)
                foreach (var f in FieldsOf(from.GetType())) f.SetValue(to, Remap(f.GetValue(from), map));
            root.tr.localPosition = src.tr.position;
            root.tr.localEulerAngles = src.tr.eulerAngles;
            foreach (var p in pairs) FrameLoop.Components.Add(p.to);
            FrameLoop.AwakeTree(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject s, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(true) { _name = s._name, active = s.active };
            map[s] = g;
            foreach (var c in s.comps)
            {
                var n = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
                n.go = g;
                g.comps.Add(n);
                map[c] = n;
                pairs.Add((c, n));
                if (n is Transform t)
                {
                    g.tr = t;
                    t.kids = new List<Transform>();
                    t.par = parent;
                    parent?.kids.Add(t);
                }
            }
            foreach (var k in s.tr.kids) CloneTree(k.go, g.tr, map, pairs);
            return g;
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var r) ? r : v;
            if (v is Array a && a.Rank == 1 && !a.GetType().GetElementType().IsValueType)
            {
                Array copy = null;
                for (int i = 0; i < a.Length; i++)
                    if (a.GetValue(i) is Object e && map.TryGetValue(e, out var r2)) (copy ??= (Array)a.Clone()).SetValue(r2, i);
                return copy ?? v;
            }
            return v;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();
        static FieldInfo[] FieldsOf(Type t)
        {
            if (fieldCache.TryGetValue(t, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var k = t; k != null && k != typeof(object); k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(BookkeepingAttribute))) list.Add(f);
            return fieldCache[t] = list.ToArray();
        }

        public static void Destroy(Object o)
        {
            // Runs OnDestroy and marks the object dead at once, while Unity's Destroy waits until
            // the end of the current frame. Destroying a Transform here takes down its whole
            // object, while Unity refuses to destroy a Transform component.
            if (Dead(o)) return;
            if (o is GameObject g) DestroyTree(g);
            else if (o is Transform t) DestroyTree(t.go);
            else if (o is Component c)
            {
                if (c.awoken) FrameLoop.Invoke(c, FrameLoop.LifeOf(c.GetType()).OnDestroy);
                c.destroyed = true;
                c.go.comps.Remove(c);
                FrameLoop.dirty = true;
            }
            else o.destroyed = true;
        }

        internal static void DestroyTree(GameObject g)
        {
            if (g.destroyed || g.dying) return;
            g.dying = true;
            foreach (var c in g.comps.ToArray())
                if (c.awoken && !c.destroyed) FrameLoop.Invoke(c, FrameLoop.LifeOf(c.GetType()).OnDestroy);
            foreach (var k in g.tr.kids.ToArray()) DestroyTree(k.go);
            g.destroyed = true;
            foreach (var c in g.comps) c.destroyed = true;
            g.tr.par?.kids.Remove(g.tr);
            FrameLoop.dirty = true;
            try { g.RaiseDestroyed(); } catch (Exception e) { FrameLoop.Report(e); }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            var all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>Live components (or GameObjects) of type T in creation order; inactive objects are skipped unless asked.</summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var r = new List<T>();
            IEnumerable src = typeof(T) == typeof(GameObject) ? FrameLoop.Objects.ToArray() : FrameLoop.Components.ToArray();
            foreach (Object o in src)
            {
                var g = o as GameObject ?? ((Component)o).go;
                if (o is T t && !o.destroyed && (includeInactive || g.activeInHierarchy)) r.Add(t);
            }
            return r.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new();
        internal Transform tr;
        internal bool active = true, dying;
        /// <summary>Raised when this object is destroyed (UniRx's AddTo hangs on it).</summary>
        internal event Action Destroyed;
        internal void RaiseDestroyed() => Destroyed?.Invoke();

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            _name = name;
            FrameLoop.Objects.Add(this);
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            AddComponent(rect ? typeof(RectTransform) : typeof(Transform));
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal GameObject(bool forClone) { FrameLoop.Objects.Add(this); }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (tr?.par is null || tr.par.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (activeInHierarchy) FrameLoop.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type t)
        {
            // Asking for a RectTransform on an object built with a plain Transform throws here,
            // while Unity's AddComponent swaps the Transform for a RectTransform.
            if (tr is not null && typeof(Transform).IsAssignableFrom(t))
                return t.IsInstanceOfType(tr) ? tr : throw new InvalidOperationException("A RectTransform must be asked for in the GameObject constructor.");
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            comps.Add(c);
            if (c is Transform x) { tr = x; }
            FrameLoop.Components.Add(c);
            if (activeInHierarchy) FrameLoop.Awake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T t && !c.destroyed) return t;
            return default;
        }

        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (var c in comps) if (c is T t && !c.destroyed) r.Add(t);
            return r.ToArray();
        }

        /// <summary>Depth first over this object and its children; inactive objects are skipped unless asked.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var k in tr.kids)
            {
                var f = k.go.GetComponentInChildren<T>(includeInactive);
                if (f != null) return f;
            }
            return default;
        }
    }

    public class Component : Object
    {
        [Bookkeeping] internal GameObject go;
        [Bookkeeping] internal bool awoken, started;

        public GameObject gameObject => go;
        public Transform transform => go.tr;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        /// <summary>
        /// The setter only stores the flag; Unity also calls OnEnable or OnDisable when the value
        /// changes on an active object.
        /// </summary>
        public bool enabled { get => _enabled; set => _enabled = value; }
        public bool isActiveAndEnabled => _enabled && go.activeInHierarchy;
    }

    /// <summary>Awake/Start/Update/OnDestroy are found by name (any access level) and called by FrameLoop.</summary>
    public class MonoBehaviour : Behaviour { }

    /// <summary>Positions are plain: world position = parent's world position + localPosition (no rotation or scale).</summary>
    public class Transform : Component
    {
        [Bookkeeping] internal Transform par;
        [Bookkeeping] internal List<Transform> kids = new();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Vector3 position
        {
            get => par is null ? localPosition : par.position + localPosition;
            set => localPosition = par is null ? value : value - par.position;
        }

        /// <summary>
        /// Returned as a raw sum that can fall outside 0 to 360, while Unity keeps eulerAngles in
        /// that range.
        /// </summary>
        public Vector3 eulerAngles
        {
            get => par is null ? localEulerAngles : par.eulerAngles + localEulerAngles;
            set => localEulerAngles = par is null ? value : value - par.eulerAngles;
        }

        public Transform parent { get => par; set => SetParent(value, true); }
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, rot = eulerAngles;
            par?.kids.Remove(this);
            par = p;
            p?.kids.Add(this);
            if (worldPositionStays) { position = pos; eulerAngles = rot; }
            if (go.activeInHierarchy) FrameLoop.AwakeTree(go);
        }

        /// <summary>
        /// Adds the translation in world space, while Unity's one-argument Translate moves along
        /// the object's own axes, so the two differ once the object is rotated.
        /// </summary>
        public void Translate(Vector3 translation) => position += translation;
    }

    /// <summary>A UI object's transform; its layout values are plain stored vectors.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
        /// <summary>
        /// Stored on its own and not tied to anchoredPosition or sizeDelta; in Unity, setting one
        /// of these changes the others.
        /// </summary>
        public Vector2 offsetMin;
    }
}

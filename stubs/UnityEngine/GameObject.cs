// Stand-in for UnityEngine.GameObject: a named object holding its components, its active state, tag and layer; it runs the components' Awake/OnEnable/OnDisable as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _dontDestroy;
        private bool _activeSelf = true;

        /// <summary>
        /// Any string is accepted here. In Unity, setting a tag that is not defined in the project
        /// throws.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, typeof(Transform)) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Activator.CreateInstance(typeof(Transform), true);
            transform.gameObject = this;
            _components.Add(transform);
            Engine.Register(this);
            foreach (var type in components)
                if (type != typeof(Transform)) AddComponent(type);
        }

        internal GameObject(string name, List<Component> source, Dictionary<Object, Object> map)
        {
            this.name = name;
            var original = source[0].gameObject;
            tag = original.tag;
            layer = original.layer;
            _activeSelf = original._activeSelf;
            map[original] = this;
            foreach (var c in source)
            {
                var clone = c.CloneFor(this);
                if (clone is Transform t) transform = t;
                _components.Add(clone);
                map[c] = clone;
            }
        }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { return _activeSelf && !_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (wasActive == activeInHierarchy) return;
            if (value) transform.ForSelfAndChildren(t => t.gameObject.RunAwakeIfActive());
            else transform.ForSelfAndChildren(t => t.gameObject.DisableBehaviours());
        }

        internal void RunAwakeIfActive()
        {
            if (!activeInHierarchy) return;
            foreach (var b in _components.OfType<Behaviour>().ToArray()) b.Activate();
        }

        internal void DisableBehaviours()
        {
            foreach (var b in _components.OfType<Behaviour>().ToArray()) b.Deactivate();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transform is RectTransform)) return ReplaceTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            _components.Add(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req._needed) == null) AddComponent(req._needed);
            if (c is Behaviour b && activeInHierarchy) b.Activate();
            return c;
        }

        private RectTransform ReplaceTransform()
        {
            var old = transform;
            var rt = (RectTransform)Activator.CreateInstance(typeof(RectTransform), true);
            rt.gameObject = this;
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            var parent = old._parent;
            if (parent != null) parent._children[parent._children.IndexOf(old)] = rt;
            rt._parent = parent;
            rt._children = old._children;
            foreach (var child in rt._children) child._parent = rt;
            _components[0] = transform = rt;
            return rt;
        }

        internal void RemoveComponent(Component c) { _components.Remove(c); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type) { return _components.FirstOrDefault(c => c && type.IsInstanceOfType(c)); }

        public T[] GetComponents<T>() { return _components.Where(c => c && c is T).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            transform.ForSelfAndChildren(t =>
            {
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents<T>());
            });
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in _components.OfType<MonoBehaviour>().ToArray())
                if (c) Engine.CallMessage(c, methodName, value == null ? new object[0] : new[] { value });
        }

        public static GameObject Find(string name)
        {
            // Only the whole name is compared here. In Unity, a name containing '/' is matched as
            // a path through parent objects.
            return Engine.Objects.FirstOrDefault(g => g && g.activeInHierarchy && g.name == name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array here, unlike Unity, which throws.
            return Engine.Objects.Where(g => g && g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }
}

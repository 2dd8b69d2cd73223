// Stand-in for UnityEngine.Object: the base of engine objects, with Unity's "destroyed is null" equality, the object registry and Instantiate's deep clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId = 1;
        private readonly int _id = _nextId++;
        internal bool _destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }

        public override int GetHashCode() { return _id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj, float t = 0f) { Engine.ScheduleDestroy(obj, t); }

        public static void DestroyObject(Object obj, float t = 0f) { Destroy(obj, t); }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject._dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in Engine.Objects.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                found.AddRange(go._components.Where(c => c && type.IsInstanceOfType(c)));
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var clone = (T)Clone(original, null);
            var t = (clone as GameObject ?? (clone as Component).gameObject).transform;
            t.position = position;
            t.rotation = rotation;
            return clone;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }

        private static Object Clone(Object original, Transform parent)
        {
            // A null original reaches MemberwiseClone and throws NullReferenceException here,
            // while Unity's Instantiate throws ArgumentException.
            if (!(original is GameObject) && !(original is Component))
            {
                // Other objects, such as meshes, are copied shallowly here. Reference fields like
                // a mesh's submesh list stay shared with the original, and the copy keeps the
                // original's id and hash code. Unity's Instantiate gives such a copy its own data
                // and instance id.
                var copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var sourceGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var rootClone = CloneTree(sourceGo, map);
            rootClone.name = sourceGo.name + "(Clone)";
            foreach (var clone in map.Values.OfType<Component>()) RemapFields(clone, map);
            if (parent != null) rootClone.transform.SetParent(parent, false);
            foreach (var go in map.Values.OfType<GameObject>().ToArray()) Engine.Register(go);
            rootClone.transform.ForSelfAndChildren(t => t.gameObject.RunAwakeIfActive());
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source._components, map);
            foreach (Transform child in source.transform)
            {
                CloneTree(child.gameObject, map).transform.SetParentRaw(go.transform);
            }
            return go;
        }

        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] FieldsOf(Type type)
        {
            if (_fields.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Transform) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            }
            return _fields[type] = list.ToArray();
        }

        /// <summary>A game script's copy starts from its own field initializers and takes only the fields the engine saves; the engine's own parts are copied whole.</summary>
        internal static Component CopySerialized(Component source)
        {
            var copy = (Component)Activator.CreateInstance(source.GetType(), true);
            for (var t = source.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t.Assembly == typeof(Object).Assembly || IsSaved(f)) f.SetValue(copy, f.GetValue(source));
                }
            }
            return copy;
        }

        private static bool IsSaved(FieldInfo f)
        {
            if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            var type = f.FieldType;
            if (type.IsArray) type = type.GetElementType();
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) type = type.GetGenericArguments()[0];
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.Assembly == typeof(Object).Assembly) return type.IsValueType || typeof(Events.UnityEventBase).IsAssignableFrom(type);
            return type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static void RemapFields(object clone, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in FieldsOf(clone.GetType()))
            {
                if (f.IsInitOnly) continue;
                f.SetValue(clone, CopyValue(f.GetValue(clone), map, depth));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Events.UnityEventBase e: return e.Copy(map);
                case Array array:
                    var copy = (Array)array.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map, depth + 1), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var e in list) newList.Add(CopyValue(e, map, depth + 1));
                    return newList;
            }
            var type = value.GetType();
            // Nested [Serializable] class values are copied only three levels deep here, and
            // deeper ones stay shared with the source. Unity's serializer copies up to ten levels.
            if (depth < 3 && type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !(value is string) && !(value is Delegate) && type.Namespace != "System")
            {
                var copy = _memberwiseClone.Invoke(value, null);
                RemapFields(copy, map, depth + 1);
                return copy;
            }
            return value;
        }

        private static readonly MethodInfo _memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
    }
}

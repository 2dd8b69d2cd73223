// Stand-in for the Unity engine's player loop (not a Unity type): the host registers scenes, then runs frames with Engine.Step().
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<KeyValuePair<string, Action>> _scenes = new List<KeyValuePair<string, Action>>();
        private static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<AsyncOperation> _loads = new List<AsyncOperation>();
        private static float _fixedAccumulator;

        internal static bool Loading;
        internal static int LoadedLevel = -1;
        internal static string LoadedLevelName = "";

        /// <summary>Registers a scene builder; the build index is the order of registration.</summary>
        public static void AddScene(string name, Action build) { _scenes.Add(new KeyValuePair<string, Action>(name, build)); }

        /// <summary>Empties the engine for a fresh test: objects, scenes, time, input, prefs (in a new temporary folder), resources and the outside stand-ins.</summary>
        public static void Reset()
        {
            // Until none is left: an OnDisable/OnDestroy may make an object (a singleton it looks up).
            while (Objects.Count > 0)
            {
                foreach (var go in Objects.ToArray()) DestroyNow(go);
                Objects.RemoveAll(go => !go);
            }
            _scenes.Clear();
            _destroyQueue.Clear();
            _coroutines.Clear();
            _loads.Clear();
            _fixedAccumulator = 0f;
            LoadedLevel = -1;
            LoadedLevelName = "";
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Application.QuitCalled = false;
            Soomla.Levelup.SoomlaLevelUp.Reset();
            Soomla.Profile.SoomlaProfile.Reset();
            GameServer.Reset();
            FB.Reset();
            Steamworks.SteamClient.Reset();
            Application.ClearLogHandlers();
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>Runs one frame: pending scene loads, Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, destroys.</summary>
        public static void Step()
        {
            foreach (var op in _loads.ToArray()) op.Advance();
            Time.Advance();
            ForEachBehaviour(b =>
            {
                if (b._started) return;
                b._started = true;
                CallMessage(b, "Start");
            });
            _fixedAccumulator += Time.deltaTime;
            while (Time.fixedDeltaTime > 0f && _fixedAccumulator >= Time.fixedDeltaTime)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                ForEachBehaviour(b => { if (b._started) CallMessage(b, "FixedUpdate"); });
            }
            ForEachBehaviour(b => { if (b._started) CallMessage(b, "Update"); });
            RunCoroutines(false);
            ForEachBehaviour(b => { if (b._started) CallMessage(b, "LateUpdate"); });
            // OnGUI runs here only once for each key pressed down this frame, each time with a
            // KeyDown event. A frame with no key down gets no OnGUI call at all. Unity calls OnGUI
            // several times every frame: for layout, repaint and each input event.
            foreach (var key in Input.KeysDown())
            {
                Event.current = new Event { type = EventType.KeyDown, keyCode = key };
                ForEachBehaviour(b => { if (b._started) CallMessage(b, "OnGUI"); });
            }
            Event.current = null;
            RunCoroutines(true);
            foreach (var entry in _destroyQueue.ToArray())
            {
                if (entry.Value > Time.time) continue;
                _destroyQueue.Remove(entry);
                DestroyNow(entry.Key);
            }
            // Preferences are written out at the end of every frame here. Unity writes PlayerPrefs
            // to disk only on PlayerPrefs.Save or when the application quits.
            PlayerPrefs.Flush();
        }

        internal static void ForEachBehaviour(Action<Behaviour> action)
        {
            foreach (var go in Objects.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                foreach (var b in go._components.OfType<Behaviour>().ToArray())
                    if (b && b.isActiveAndEnabled && b._onEnabled) action(b);
            }
        }

        internal static void Register(GameObject go)
        {
            if (!Objects.Contains(go)) Objects.Add(go);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj) _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                go.DisableBehaviours();
                foreach (var c in go._components.ToArray()) DestroyComponent(c, false);
                go._destroyed = true;
                go.transform._parent?._children.Remove(go.transform);
                Objects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c) DestroyComponent(c, true);
            else obj._destroyed = true;
        }

        private static void DestroyComponent(Component c, bool remove)
        {
            if (c is Behaviour b)
            {
                b.Deactivate();
                if (b._awoken) CallMessage(b, "OnDestroy");
            }
            c._destroyed = true;
            if (remove) c.gameObject.RemoveComponent(c);
        }

        private static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = type.FullName + ":" + name + ":" + argCount;
            if (_methods.TryGetValue(key, out var method)) return method;
            for (var t = type; t != null && method == null; t = t.BaseType)
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            return _methods[key] = method;
        }

        /// <summary>Calls a Unity message (a method found by name, private ones too); an exception is logged as Unity does, not thrown.</summary>
        internal static void CallMessage(Component target, string name, params object[] args)
        {
            var method = FindMethod(target.GetType(), name, args.Length) ?? (args.Length == 0 ? null : FindMethod(target.GetType(), name, 0));
            if (method == null) return;
            try
            {
                var result = method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            _coroutines.Add(co);
            co.MoveNext();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in _coroutines.ToArray())
                if (co.Owner == owner) co.Stop();
            _coroutines.RemoveAll(c => c.Done);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co.Done) continue;
                if (!co.Owner || !co.Owner.isActiveAndEnabled) co.Stop();
                else if (co.Ready(endOfFrame)) co.MoveNext();
            }
            _coroutines.RemoveAll(c => c.Done);
        }

        internal static int SceneIndex(string name) { return _scenes.FindIndex(s => s.Key == name); }

        internal static AsyncOperation RequestLoad(int index, bool additive, bool async)
        {
            if (index < 0 || index >= _scenes.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded: it is not registered.");
                return null;
            }
            var op = new AsyncOperation(index, additive, async);
            _loads.Add(op);
            return op;
        }

        internal static void Load(AsyncOperation op)
        {
            _loads.Remove(op);
            var scene = _scenes[op.SceneIndex];
            if (!op.Additive)
            {
                var previous = SceneManager.GetActiveScene();
                foreach (var go in Objects.ToArray())
                    if (go && go.transform.parent == null && !go._dontDestroy) DestroyNow(go);
                _destroyQueue.RemoveAll(e => !e.Key);
                SceneManager.RaiseUnloaded(previous);
                LoadedLevel = op.SceneIndex;
                LoadedLevelName = scene.Key;
            }
            Loading = true;
            try { scene.Value(); }
            finally { Loading = false; }
            foreach (var go in Objects.ToArray())
                if (go && go.transform.parent == null) go.transform.ForSelfAndChildren(t => t.gameObject.RunAwakeIfActive());
            SceneManager.RaiseLoaded(new Scene(scene.Key, op.SceneIndex), op.Additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            ForEachBehaviour(b => CallMessage(b, "OnLevelWasLoaded", op.SceneIndex));
        }
    }
}

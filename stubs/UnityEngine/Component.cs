// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the parts attached to a GameObject, with the lifecycle messages (Awake, OnEnable, Start, OnDisable, OnDestroy) that Engine calls by name.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        internal virtual Component CloneFor(GameObject owner)
        {
            var c = GetType().Assembly == typeof(Component).Assembly ? (Component)MemberwiseClone() : CopySerialized(this);
            c.gameObject = owner;
            return c;
        }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        internal bool _awoken, _started, _onEnabled;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (value) Activate(); else Deactivate();
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }

        internal override Component CloneFor(GameObject owner)
        {
            var c = (Behaviour)base.CloneFor(owner);
            c._awoken = c._started = c._onEnabled = false;
            return c;
        }

        internal void Activate()
        {
            if (_destroyed || Engine.Loading || !gameObject.activeInHierarchy) return;
            if (!_awoken)
            {
                _awoken = true;
                Engine.CallMessage(this, "Awake");
            }
            if (_enabled && !_onEnabled && !_destroyed)
            {
                _onEnabled = true;
                Engine.CallMessage(this, "OnEnable");
            }
        }

        internal void Deactivate()
        {
            if (!_onEnabled) return;
            _onEnabled = false;
            // Any disable stops the owner's coroutines here, including enabled = false. Unity
            // keeps a MonoBehaviour's coroutines running when only the component is disabled, and
            // stops them only when its GameObject is deactivated or it is destroyed.
            if (this is MonoBehaviour mb) Engine.StopCoroutines(mb);
            Engine.CallMessage(this, "OnDisable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public static void print(object message) { Debug.Log(message); }
    }
}

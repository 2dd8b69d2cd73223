// Stand-in for UnityEngine.Animator: holds its parameters (bools, ints, triggers) and speed; clips don't run.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;

        internal override Component CloneFor(GameObject owner)
        {
            var c = (Animator)base.CloneFor(owner);
            c._parameters = new Dictionary<string, object>(_parameters);
            return c;
        }

        private T Get<T>(string name) { return _parameters.TryGetValue(name, out var v) && v is T t ? t : default(T); }

        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public void SetInteger(string name, int value) { _parameters[name] = value; }
        /// <summary>A trigger stays set until ResetTrigger (no transition consumes it here); GetBool reads it.</summary>
        public void SetTrigger(string name) { _parameters[name] = true; }
        public void ResetTrigger(string name) { _parameters[name] = false; }

        public bool GetBool(string name) { return Get<bool>(name); }
        public int GetInteger(string name) { return Get<int>(name); }
    }
}

// Stand-in for UnityEngine's coroutine types (Coroutine, YieldInstruction, WaitForEndOfFrame, CustomYieldInstruction, AsyncOperation), run by Engine.Step.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private System.Func<bool> _ready;
        private bool _endOfFrame;
        private int _frame;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            _stack.Push(routine);
        }

        internal void Stop() { Done = true; }

        internal bool Ready(bool endOfFrame)
        {
            if (_endOfFrame != endOfFrame) return false;
            if (!endOfFrame && _frame == Time.frameCount) return false;
            return _ready == null || _ready();
        }

        internal void MoveNext()
        {
            _frame = Time.frameCount;
            _ready = null;
            _endOfFrame = false;
            while (!Done && _stack.Count > 0)
            {
                var top = _stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    Done = true;
                    return;
                }
                if (!more)
                {
                    _stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForEndOfFrame _:
                        _endOfFrame = true;
                        return;
                    case Coroutine other:
                        _ready = () => other.Done;
                        return;
                    case AsyncOperation op:
                        _ready = () => op.isDone;
                        return;
                    case CustomYieldInstruction custom:
                        _ready = () => !custom.keepWaiting;
                        return;
                    case IEnumerator nested:
                        _stack.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
            Done = true;
        }
    }

    /// <summary>A scene load: progress reaches 0.9 on the next frame, and the scene activates at the start of a frame once allowSceneActivation is true.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal readonly int SceneIndex;
        internal readonly bool Additive;
        private readonly bool _async;

        public bool allowSceneActivation { get; set; } = true;
        public float progress { get; private set; }
        public bool isDone { get; private set; }

        internal AsyncOperation(int sceneIndex, bool additive, bool async)
        {
            SceneIndex = sceneIndex;
            Additive = additive;
            _async = async;
        }

        internal void Advance()
        {
            // An async load jumps from 0 to 0.9 in one Advance, while Unity's progress climbs
            // gradually as the scene loads.
            if (_async && progress < 0.9f)
            {
                progress = 0.9f;
                return;
            }
            if (!allowSceneActivation) return;
            progress = 1f;
            isDone = true;
            Engine.Load(this);
        }
    }
}

// Stand-in for the Unity engine: coroutines and their yield instructions, stepped by Engine's frame loop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        float resumeAt;
        int stepFrame;
        internal bool done;
        internal bool atEndOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        /// <summary>True when the coroutine waits for nothing that is still pending this frame.</summary>
        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (atEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (waitingFor)
            {
                case WaitForSeconds _: return Time.time >= resumeAt;
                case Coroutine nested: return nested.done;
                case AsyncOperation op: return op.isDone;
                default: return Time.frameCount > stepFrame;
            }
        }

        internal void Step()
        {
            atEndOfFrame = false;
            waitingFor = null;
            stepFrame = Time.frameCount;
            while (!done)
            {
                if (owner == null || !owner.gameObject.activeInHierarchy) { Stop(); return; }
                var top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                waitingFor = current;
                if (current is WaitForSeconds wait) resumeAt = Time.time + wait.seconds;
                // A coroutine that yields WaitForEndOfFrame resumes in the engine's step after
                // LateUpdate of the same frame. Unity resumes it after rendering, which this stub
                // does not have.
                if (current is WaitForEndOfFrame) atEndOfFrame = true;
                return;
            }
        }
    }
}

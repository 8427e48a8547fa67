// Stand-in for the Unity engine: coroutines and the things they yield (WaitForSeconds, AsyncOperation, custom yields).
using System;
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

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    /// <summary>
    /// This has no completed event, unlike Unity's AsyncOperation, so code must yield it or poll
    /// isDone.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get; set; } = true;

        internal void Finish()
        {
            progress = 1f;
            isDone = true;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        private float resumeTime = -1;
        private object waitingOn;
        private int lastFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Tick()
        {
            if (done || lastFrame == Time.frameCount) return;
            if (!Object.Alive(owner)) { done = true; return; }
            if (resumeTime >= 0 && Time.time < resumeTime) return;
            if (waitingOn is AsyncOperation op && !op.isDone) return;
            if (waitingOn is Coroutine co && !co.done) return;
            Resume();
        }

        internal void Resume()
        {
            lastFrame = Time.frameCount;
            resumeTime = -1;
            waitingOn = null;
            while (!done)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is WaitForSeconds w) resumeTime = Time.time + w.seconds;
                else if (y is AsyncOperation || y is Coroutine) waitingOn = y;
                return;
            }
        }
    }
}

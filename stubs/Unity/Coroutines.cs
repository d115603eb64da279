// Stand-in for the Unity engine: coroutines, yield instructions and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        int waitFrame;
        float waitUntil;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        /// <summary>null and unknown values wait a frame; WaitForSeconds game time; AsyncOperation until done; Coroutine until it ends.</summary>
        internal bool Ready()
        {
            switch (wait)
            {
                case AsyncOperation a: return a.isDone;
                case Coroutine c: return c.done;
                case WaitForSeconds _: return Time.time >= waitUntil && Engine.frame > waitFrame;
                // WaitForEndOfFrame lands here and resumes only on a later frame, whereas Unity
                // resumes it at the end of the same frame.
                default: return Engine.frame > waitFrame;
            }
        }

        /// <summary>Runs to the next yield; a yielded IEnumerator runs nested at once.</summary>
        internal void Advance()
        {
            while (!done && stack.Count > 0)
            {
                var e = stack.Peek();
                try
                {
                    if (!e.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    Engine.Log(ex);
                    break;
                }
                if (e.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                wait = e.Current;
                waitFrame = Engine.frame;
                if (wait is WaitForSeconds w) waitUntil = Time.time + w.seconds;
                return;
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;
        public override bool keepWaiting => predicate();
    }

    /// <summary>isDone/progress have protected setters so derived operations (scene loads, web requests) complete them.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; protected internal set; }
        public virtual float progress { get; protected internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }
}

// Stand-in for UnityEngine.Coroutine and the yield instructions (Unity engine), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
    public partial class YieldInstruction { }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Yielding it keeps the coroutine waiting while keepWaiting is true.</summary>
    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed partial class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        /// <summary>
        /// The deadline is fixed once, in the constructor, in this stub, so an instance made well
        /// before it is yielded, or yielded a second time, does not wait the full time again; Unity
        /// starts counting at the first keepWaiting check and restarts the count once the wait
        /// ends.
        /// </summary>
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    /// <summary>A running coroutine: a stack of enumerators (nested ones on top) and what it waits for.</summary>
    public sealed partial class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, atEndOfFrame;
        int readyFrame;
        float readyTime;
        Func<bool> waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            EngineLoop.coroutines.Remove(this);
        }

        internal bool Ready(bool endOfFrame) => !done && atEndOfFrame == endOfFrame
            && Time.frameCount >= readyFrame && Time.time >= readyTime && (waitFor == null || waitFor());

        /// <summary>Runs the coroutine until its next yield, then records what it waits for.</summary>
        internal void Step(bool check = true)
        {
            if (check && !Ready(atEndOfFrame))
                return;
            atEndOfFrame = false;
            waitFor = null;
            readyTime = 0;
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                        Stop();
                    continue;
                }
                var y = top.Current;
                readyFrame = Time.frameCount + 1;
                switch (y)
                {
                    case IEnumerator nested:
                        stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        readyTime = Time.time + w.seconds;
                        break;
                    case WaitForEndOfFrame _:
                        atEndOfFrame = true;
                        readyFrame = Time.frameCount;
                        break;
                    case Coroutine c:
                        waitFor = () => c.done;
                        readyFrame = Time.frameCount;
                        break;
                    case AsyncOperation op:
                        waitFor = () => op.isDone;
                        readyFrame = Time.frameCount;
                        break;
                }
                return;
            }
        }
    }
}

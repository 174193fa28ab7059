// Stand-in for the engine: a running coroutine and the waits it can yield.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;

        internal bool done;

        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();

        private double resumeTime = double.MinValue;

        private Coroutine waitingFor;

        private int advancedFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        /// <summary>Called once a frame after Update: resumes the routine when its wait is over.</summary>
        internal void Tick()
        {
            if (done || advancedFrame == EngineHost.frameIndex || Time.scaledTime + 1e-5 < resumeTime || (waitingFor != null && !waitingFor.done))
            {
                return;
            }

            Advance();
        }

        /// <summary>Runs the routine up to its next yield.</summary>
        internal void Advance()
        {
            resumeTime = double.MinValue;
            waitingFor = null;
            advancedFrame = EngineHost.frameIndex;
            while (!done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (System.Exception exception)
                {
                    Debug.LogError(exception);
                    done = true;
                    return;
                }

                if (!moved)
                {
                    stack.Pop();
                    continue;
                }

                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }

                if (yielded is WaitForSeconds wait)
                {
                    resumeTime = Time.scaledTime + wait.seconds;
                }
                else if (yielded is Coroutine other)
                {
                    waitingFor = other;
                }

                return;
            }

            done = true;
        }
    }
}

// Stand-in for the Unity engine (UnityEngine): coroutines and what they wait on. Any other
// yielded object waits one frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        internal readonly string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal bool Done;
        int waitFrame;
        float waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner; Root = routine; MethodName = methodName;
            Stack.Push(routine);
        }

        internal void Wait(object yielded)
        {
            Waiting = yielded;
            waitFrame = Engine.FrameCount;
            if (yielded is WaitForSeconds w) waitUntil = Time.time + w.seconds;
        }

        internal bool Ready()
        {
            switch (Waiting)
            {
                case WaitForSeconds w: return Time.time >= waitUntil;
                case WaitForEndOfFrame e: return false;
                case Coroutine c: return c.Done;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case AsyncOperation op: return op.isDone;
                default: return Engine.FrameCount > waitFrame;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    /// <summary>A scene load that finishes at the end of the frame in which it was asked for.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        public float progress { get; private set; }
        /// <summary>
        /// The priority is kept but never changes when an operation finishes, unlike Unity, which
        /// uses it to order async operations.
        /// </summary>
        public int priority { get; set; }

        internal void Finish() { isDone = true; progress = 1f; }
    }
}

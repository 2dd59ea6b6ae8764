// Stand-in for Unity's coroutines and yield instructions: stepped by the frame loop, per MonoBehaviour.
using System;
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

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>Runs as a nested routine: checked when yielded, then once a frame after Update.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;

        public override bool keepWaiting => !predicate();
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float seconds;
        private double until = -1;

        public WaitForSecondsRealtime(float time) => seconds = time;

        public override bool keepWaiting
        {
            get
            {
                if (until < 0)
                {
                    until = Time.unscaledNow + seconds;
                }

                bool wait = Time.unscaledNow < until - World.Eps;
                until = wait ? until : -1;
                return wait;
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Coroutines.Wait wait;
        internal int frame;
        internal double until;
        internal bool done;
        internal List<Coroutine> waiters;
    }

    internal static class Coroutines
    {
        internal enum Wait
        {
            None,
            Frame,
            Seconds,
            EndOfFrame,
            Fixed,
            Routine
        }

        internal static readonly List<Coroutine> running = new List<Coroutine>();

        /// <summary>The first step runs at once; an inactive object starts nothing.</summary>
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }

            if (!World.building && !owner.go.IsLive)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }

            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            running.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(Predicate<Coroutine> match) => running.FindAll(match).ForEach(co => Finish(co, false));
        internal static void StopOn(HashSet<GameObject> objects) => Stop(co => objects.Contains(co.owner.go));

        /// <summary>Resumes the coroutines waiting for this point of the frame (Frame also serves WaitForSeconds).</summary>
        internal static void Resume(Wait point)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done || co.wait != point && !(point == Wait.Frame && co.wait == Wait.Seconds))
                {
                    continue;
                }

                if (co.owner.destroyed || !co.owner.go.IsLive)
                {
                    Finish(co, false);
                }
                else if (point != Wait.Frame || co.frame < Time.frameCount && (co.wait == Wait.Frame || Time.now >= co.until - World.Eps))
                {
                    Step(co);
                }
            }
        }

        private static void Step(Coroutine co)
        {
            co.wait = Wait.None;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co, false);
                    return;
                }

                if (co.done)
                {
                    return;
                }

                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co, true);
                    }

                    continue;
                }

                co.frame = Time.frameCount;
                switch (top.Current)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case Coroutine other when other.done:
                        continue;
                    case Coroutine other:
                        co.wait = Wait.Routine;
                        (other.waiters ??= new List<Coroutine>()).Add(co);
                        return;
                    case WaitForSeconds seconds:
                        co.wait = Wait.Seconds;
                        co.until = Time.now + seconds.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.wait = Wait.EndOfFrame;
                        return;
                    case WaitForFixedUpdate _:
                        co.wait = Wait.Fixed;
                        return;
                    default:
                        co.wait = Wait.Frame;
                        return;
                }
            }
        }

        /// <summary>Ends a coroutine; one that ran to its end resumes those waiting on it at once.</summary>
        private static void Finish(Coroutine co, bool completed)
        {
            if (co.done)
            {
                return;
            }

            co.done = true;
            running.Remove(co);
            foreach (Coroutine waiter in completed && co.waiters != null ? co.waiters : new List<Coroutine>())
            {
                if (!waiter.done && waiter.wait == Wait.Routine && !waiter.owner.destroyed && waiter.owner.go.IsLive)
                {
                    Step(waiter);
                }
            }
        }
    }
}

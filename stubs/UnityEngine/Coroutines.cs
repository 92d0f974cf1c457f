// Stand-in for Unity's coroutines and Time: a coroutine runs at once to its first yield, then
// resumes after Update (null, WaitForSeconds in scaled time, nested IEnumerator or Coroutine, WWW,
// CustomYieldInstruction) or at the end of the frame (WaitForEndOfFrame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator routine;
        internal object waitFor;
        internal float resumeTime;
        internal int stepFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Treated like yield null: the routine resumes on a later frame's Update pass, not after the
    /// physics step as in Unity.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> All = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            All.Add(co);
            Step(co);
            return co;
        }

        public static void Stop(MonoBehaviour owner, Coroutine co) { if (co != null && co.owner == owner) Finish(co); }
        public static void Stop(MonoBehaviour owner, IEnumerator routine) { foreach (var co in All.Where(c => c.owner == owner && c.routine == routine).ToArray()) Finish(co); }
        /// <summary>
        /// Matches iterators whose generated class name contains &lt;name&gt;, so it also stops
        /// coroutines started from an IEnumerator, while Unity's StopCoroutine(string) stops only
        /// those started by name.
        /// </summary>
        public static void StopByName(MonoBehaviour owner, string name) { foreach (var co in All.Where(c => c.owner == owner && c.routine.GetType().Name.Contains("<" + name + ">")).ToArray()) Finish(co); }
        public static void StopAll(MonoBehaviour owner) { foreach (var co in All.Where(c => c.owner == owner).ToArray()) Finish(co); }
        static void Finish(Coroutine co) { co.done = true; All.Remove(co); }

        static void Step(Coroutine co)
        {
            co.stepFrame = Time.frameCount;
            co.waitFor = null;
            while (!co.done)
            {
                if (!co.owner) { Finish(co); return; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Player.Report(e); Finish(co); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                if (current is Coroutine other && other.done) continue;
                co.waitFor = current;
                if (current is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.waitFor)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= co.resumeTime - 1e-5f;
                case Coroutine other: return !endOfFrame && other.done;
                case CustomYieldInstruction c: return !endOfFrame && !c.keepWaiting;
                case WWW www: if (endOfFrame) return false; www.Wait(); return true;
                default: return !endOfFrame && co.stepFrame < Time.frameCount;
            }
        }

        public static void Resume(bool endOfFrame)
        {
            foreach (var co in All.ToArray())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
        }
    }

    public static class Time
    {
        static float scaledTime, unscaledClock, scaledDelta, unscaledDelta, scale = 1;
        internal static bool inFixed;
        internal static float timeSinceLevelLoadStart;
        public static int frameCount { get; private set; }
        public static float time => inFixed ? fixedTime : scaledTime;
        public static float fixedTime { get; private set; }
        public static float deltaTime => inFixed ? fixedDeltaTime : scaledDelta;
        public static float unscaledDeltaTime => unscaledDelta;
        public static float unscaledTime => unscaledClock;
        /// <summary>
        /// Moves only with the frame steps given to BeginFrame, so it holds still within a frame,
        /// unlike Unity's real clock.
        /// </summary>
        public static float realtimeSinceStartup => unscaledClock;
        public static float timeSinceLevelLoad => scaledTime - timeSinceLevelLoadStart;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Equals the scaled delta, with none of Unity's smoothing.
        /// </summary>
        public static float smoothDeltaTime => scaledDelta;
        public static float timeScale { get => scale; set => scale = Math.Max(0, value); }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDelta = dt;
            unscaledClock += dt;
            scaledDelta = dt * scale;
            scaledTime += scaledDelta;
        }
        internal static void FixedStep() => fixedTime += fixedDeltaTime;
        internal static void Reset()
        {
            scaledTime = unscaledClock = scaledDelta = unscaledDelta = fixedTime = timeSinceLevelLoadStart = 0;
            scale = 1; frameCount = 0; fixedDeltaTime = 0.02f;
        }
    }
}

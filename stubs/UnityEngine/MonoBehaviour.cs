// Stand-in for the Unity engine (MonoBehaviour, coroutines and yield instructions, Invoke): coroutines
// run to their first yield at once and resume in Engine.Step after Update, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Resume();
            return c;
        }


        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this); }

        /// <summary>
        /// This runs as a coroutine, so StopAllCoroutines also cancels a pending Invoke, which it
        /// does not do in Unity. A name with no such method throws inside the coroutine, where
        /// Resume logs the exception and stops.
        /// </summary>
        public void Invoke(string methodName, float time) { StartCoroutine(InvokeLater(methodName, time)); }

        private IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
        }

    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;
        private float waitUntil;
        public bool IsDone { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal void Stop() { IsDone = true; Engine.coroutines.Remove(this); }

        private bool Waiting()
        {
            if (waitingFor is WaitForSeconds) return Time.time < waitUntil;
            if (waitingFor is Coroutine c) return !c.IsDone;
            if (waitingFor is AsyncOperation op) return !op.isDone;
            return false;
        }

        internal void Resume()
        {
            if (IsDone || Waiting()) return;
            waitingFor = null;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (IsDone) return;
                if (!more) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waitingFor = y;
                if (y is WaitForSeconds w) waitUntil = Time.time + w.seconds;
                return;
            }
            Stop();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }


    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float seconds;
        private float? until;
        public WaitForSecondsRealtime(float time) { seconds = time; }

        public override bool keepWaiting
        {
            get
            {
                if (until == null) until = Time.realtimeSinceStartup + seconds;
                return Time.realtimeSinceStartup < until;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

}

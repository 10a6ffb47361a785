// Stands in for the Unity engine: MonoBehaviour, coroutines and Invoke.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableSent;
        internal List<Coroutine> coroutines = new List<Coroutine>();
        internal List<(float time, string method)> invokes = new List<(float, string)>();

        internal override void ResetInstance()
        {
            base.ResetInstance();
            awoken = started = enableSent = false;
            coroutines = new List<Coroutine>();
            invokes = new List<(float, string)>();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine };
            coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine c)
        {
            if (c == null) return;
            c.done = true;
            coroutines.Remove(c);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines) c.done = true;
            coroutines.Clear();
        }

        public void Invoke(string methodName, float time) => invokes.Add((Time.time + time, methodName));
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal bool done;
        float resumeTime;
        int yieldFrame;

        internal bool Ready => Time.frameCount > yieldFrame && Time.time >= resumeTime;

        // Runs the routine to its next yield; a routine stopped meanwhile stays ended.
        internal void Step()
        {
            if (done) return;
            if (!routine.MoveNext()) done = true;
            yieldFrame = Time.frameCount;
            // Any yielded value other than WaitForSeconds, a nested coroutine included, resumes on
            // the next frame here, while Unity waits for a nested coroutine to finish.
            resumeTime = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}

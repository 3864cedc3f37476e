// Stand-in for the Unity engine (UnityEngine): MonoBehaviour (life cycle, coroutines), Coroutine, WaitForSeconds.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _live, _started;

        // Brings the script in line with its object: Awake once when first active,
        // OnEnable/OnDisable as it goes live or not, coroutines stopped when the object goes inactive.
        internal void Sync()
        {
            bool act = !_destroyed && _go.activeInHierarchy;
            if (act && !_awoken)
            {
                _awoken = true;
                Engine.Call(this, "Awake");
                act = !_destroyed && _go.activeInHierarchy;
            }
            bool want = act && _enabled;
            if (want && !_live) { _live = true; Engine.Call(this, "OnEnable"); }
            else if (!want && _live) { _live = false; Engine.Call(this, "OnDisable"); }
            if (!act) Engine.Stop(this, null);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!_go.activeInHierarchy || _destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine();
            c.owner = this;
            c.stack.Push(routine);
            Engine._coroutines.Add(c);
            Engine.Step(c);
            return c;
        }

        public Coroutine StartCoroutine(string methodName) { return StartNamed(methodName, false, null); }
        public Coroutine StartCoroutine(string methodName, object value) { return StartNamed(methodName, true, value); }

        Coroutine StartNamed(string methodName, bool hasArg, object value)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, hasArg ? 1 : 0);
            var e = m == null ? null : Engine.Invoke(this, m, value) as IEnumerator;
            if (e == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            Coroutine c = StartCoroutine(e);
            if (c != null) c.name = methodName;
            return c;
        }

        // By name: only coroutines started by that name, as in the engine.
        public void StopCoroutine(string methodName) { Engine.Stop(this, methodName); }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal string name;
        internal bool done;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double resumeAt;
        internal int frame = -1;
        internal Coroutine() { }
    }
}

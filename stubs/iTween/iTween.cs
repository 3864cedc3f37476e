// Stand-in for the iTween tween library: each tween is a component on the tweened object, moved on by its Update.
// Eases are all linear; "delay" runs once, "looptype" "loop" repeats until Stop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour {
    private static List<iTween> _all = new List<iTween>();

    private string _kind;            // move, scale, value, shake, punch
    private Hashtable _args;
    private float _delay, _time, _t;
    private bool _local, _loop, _begun, _done, _scaleFrom;
    private int _born;
    private Vector3 _from, _to;

    // Keys are kept lower-case, so "easeType" and "easetype" are one key.
    public static Hashtable Hash(params object[] args) {
        Hashtable h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[((string)args[i]).ToLowerInvariant()] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) { launch(target, args, "move"); }
    public static void ValueTo(GameObject target, Hashtable args) { launch(target, args, "value"); }
    public static void ScaleTo(GameObject target, Hashtable args) { launch(target, args, "scale"); }
    public static void ShakePosition(GameObject target, Hashtable args) { launch(target, args, "shake"); }
    public static void PunchScale(GameObject target, Hashtable args) { launch(target, args, "punch"); }
    public static void PunchScale(GameObject target, Vector3 amount, float time) { PunchScale(target, Hash("amount", amount, "time", time)); }
    public static void ScaleFrom(GameObject target, Vector3 scale, float time) { ScaleFrom(target, Hash("scale", scale, "time", time)); }

    // Jumps to the given scale now and tweens back to the current one.
    public static void ScaleFrom(GameObject target, Hashtable args) {
        Vector3 to = target.transform.localScale;
        iTween t = launch(target, args, "scale");
        t._scaleFrom = true;
        t._to = to;
        target.transform.localScale = (Vector3)args["scale"];
    }

    // Stops every tween on the object; a shake or punch goes back to where it started.
    public static void Stop(GameObject target) {
        foreach (iTween t in _all.ToArray()) if (t && t.gameObject == target) t.halt(true);
    }

    private static iTween launch(GameObject target, Hashtable args, string kind) {
        _all.RemoveAll(x => !x);
        // A new tween of the same kind replaces the running one.
        foreach (iTween old in _all.ToArray()) if (old.gameObject == target && old._kind == kind) old.halt(true);
        iTween t = target.AddComponent<iTween>();
        t._kind = kind;
        t._args = args;
        t._born = Time.frameCount;
        t._delay = args["delay"] != null ? Convert.ToSingle(args["delay"]) : 0f;
        t._time = args["time"] != null ? Convert.ToSingle(args["time"]) : 1f;
        t._local = args["islocal"] != null && (bool)args["islocal"];
        t._loop = "loop".Equals(args["looptype"]);
        _all.Add(t);
        return t;
    }

    private Vector3 pos {
        get { return _local ? transform.localPosition : transform.position; }
        set { if (_local) transform.localPosition = value; else transform.position = value; }
    }

    private void begin() {
        _begun = true;
        if (_kind == "move") {
            _from = _to = pos;
            if (_args["position"] != null) _to = (Vector3)_args["position"];
            if (_args["x"] != null) _to.x = Convert.ToSingle(_args["x"]);
            if (_args["y"] != null) _to.y = Convert.ToSingle(_args["y"]);
            if (_args["z"] != null) _to.z = Convert.ToSingle(_args["z"]);
        } else if (_kind == "scale") {
            if (_scaleFrom) _from = (Vector3)_args["scale"];
            else { _from = transform.localScale; _to = (Vector3)_args["scale"]; }
        } else if (_kind == "shake") {
            _from = pos;
            _to = (Vector3)_args["amount"];
        } else if (_kind == "punch") {
            _from = transform.localScale;
            _to = (Vector3)_args["amount"];
        }
    }

    // Sets the tweened value for progress p (0..1) and returns it.
    private object apply(float p) {
        if (_kind == "value") {
            Color a = (Color)_args["from"], b = (Color)_args["to"];
            return new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
        }
        Vector3 v;
        if (_kind == "shake") {
            float k = 1f - p;   // the offset dies away to the start
            v = _from + new Vector3(UnityEngine.Random.Range(-_to.x, _to.x) * k, UnityEngine.Random.Range(-_to.y, _to.y) * k, UnityEngine.Random.Range(-_to.z, _to.z) * k);
        } else if (_kind == "punch") {
            v = _from + _to * (p >= 1f ? 0f : (float)Math.Sin(Math.PI * p));   // out by amount and back
        } else {
            v = _from + (_to - _from) * p;
        }
        if (_kind == "move" || _kind == "shake") pos = v; else transform.localScale = v;
        return v;
    }

    void Update() {
        if (_done || Time.frameCount == _born) return;
        _t += Time.deltaTime;
        if (_t < _delay) return;
        if (!_begun) begin();
        float p = _time > 0f ? Math.Min(1f, (_t - _delay) / _time) : 1f;
        object v = apply(p);
        if (_args["onupdate"] != null) target("onupdatetarget").SendMessage((string)_args["onupdate"], v);
        if (p < 1f) return;
        if (_loop) {
            _t -= _time;
            return;
        }
        halt(false);
        if (_args["oncomplete"] != null) target("oncompletetarget").SendMessage((string)_args["oncomplete"]);
    }

    private GameObject target(string key) {
        GameObject g = _args[key] as GameObject;
        return g != null ? g : gameObject;
    }

    private void halt(bool stopped) {
        if (stopped && _begun && (_kind == "shake" || _kind == "punch")) apply(1f);
        _done = true;
        _all.Remove(this);
        Destroy(this);
    }
}

// Stand-in for iTween (the tweening plug-in): a small working replacement with only the calls, Hash keys
// and values the game uses. Each tween is an iTween component on the tweened GameObject that ticks in Update
// (scaled time, or unscaled with "ignoretimescale") and destroys itself when done. Callbacks go by method
// name through SendMessage ("onupdate" of ValueTo gets the float). A new move/rotate/scale/shake replaces
// the running tween that drives the same property of the object (a replaced shake first puts the object
// back at rest). RotateTo interpolates the Euler angles as plain numbers, so 0 -> 2360 makes several turns.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInExpo, easeOutExpo, easeInOutExpo, easeOutQuart, easeInCirc, easeOutCirc, easeInOutCubic, easeInOutQuint, easeInOutElastic }

    public enum LoopType { none, loop }

    private enum Kind { MoveTo, ScaleTo, RotateTo, ValueTo, ShakePosition, ShakeRotation, ShakeScale }

    private Kind kind;
    private Hashtable args;
    private EaseType ease = EaseType.easeOutExpo;
    private bool local, realtime, loop, begun, stopped;
    private float duration = 1f, elapsed;
    private Vector3 from, to;          // start and end; for a shake, its rest value and its amount
    private float fromValue, toValue;  // ValueTo

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.MoveTo, args); }

    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.ScaleTo, args); }

    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Kind.RotateTo, args); }

    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.ValueTo, args); }

    public static void ShakePosition(GameObject target, Vector3 amount, float time) { Launch(target, Kind.ShakePosition, Hash("amount", amount, "time", time)); }

    public static void ShakeRotation(GameObject target, Vector3 amount, float time) { Launch(target, Kind.ShakeRotation, Hash("amount", amount, "time", time)); }

    public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, Kind.ShakeRotation, args); }

    public static void ShakeScale(GameObject target, Hashtable args) { Launch(target, Kind.ShakeScale, args); }

    /// <summary>Stops every tween on the object where it stands.</summary>
    public static void Stop(GameObject target) { StopWhere(target, t => true); }

    /// <summary>Stops the tweens whose type ("moveto", "scaleto", "rotateto", "valueto", "shakeposition",
    /// "shakerotation", "shakescale") begins with the given one, ignoring case: "move", "shake", "scaleto"...</summary>
    public static void Stop(GameObject target, string type)
    {
        StopWhere(target, t => t.kind.ToString().StartsWith(type, StringComparison.OrdinalIgnoreCase));
    }

    public static void StopByName(GameObject target, string name) { StopWhere(target, t => t.args != null && Equals(t.args["name"], name)); }

    private static void StopWhere(GameObject target, Func<iTween, bool> match)
    {
        foreach (iTween t in target.GetComponents<iTween>())
        {
            if (!t.stopped && match(t)) t.Finish();
        }
    }

    private static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        bool local = args["islocal"] is bool b && b;
        foreach (iTween other in target.GetComponents<iTween>())
        {
            if (other.stopped || kind == Kind.ValueTo || Drives(other.kind) != Drives(kind)) continue;
            if (IsShake(other.kind) && other.begun) other.Write(other.from);
            other.Finish();
        }
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.local = local;
        tween.realtime = args["ignoretimescale"] is bool r && r;
        tween.loop = args["looptype"] is LoopType l && l == LoopType.loop;
        if (args["easetype"] is EaseType e) tween.ease = e;
        tween.duration = Number(args, "time", 1f);
        tween.elapsed = -Number(args, "delay", 0f);
    }

    private static float Number(Hashtable args, string key, float otherwise)
    {
        return args.Contains(key) ? Convert.ToSingle(args[key]) : otherwise;
    }

    private static bool IsShake(Kind k) { return k >= Kind.ShakePosition; }

    // The property a tween writes: 0 position, 1 rotation, 2 scale, -1 none (ValueTo).
    private static int Drives(Kind k)
    {
        switch (k)
        {
            case Kind.MoveTo: case Kind.ShakePosition: return 0;
            case Kind.RotateTo: case Kind.ShakeRotation: return 1;
            case Kind.ScaleTo: case Kind.ShakeScale: return 2;
            default: return -1;
        }
    }

    private void Update()
    {
        if (stopped) return;
        if (args == null) { Finish(); return; } // a copy made by Instantiate carries no tween
        elapsed += realtime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (elapsed < 0f) return; // still in its delay
        if (!begun) Begin();
        float t = duration > 0f ? Math.Min(elapsed / duration, 1f) : 1f;
        float p = Ease(ease, t);
        if (kind == Kind.ValueTo) Call("onupdate", fromValue + (toValue - fromValue) * p);
        else
        {
            Write(IsShake(kind) ? from + Shake(t) : from + (to - from) * p);
            Call("onupdate", null);
        }
        if (stopped || t < 1f) return; // a callback may have stopped it
        if (loop) { elapsed = 0f; return; }
        Finish();
        Call("oncomplete", null);
    }

    // Start values are taken when the tween begins, after its delay.
    private void Begin()
    {
        begun = true;
        if (kind == Kind.ValueTo)
        {
            fromValue = Number(args, "from", 0f);
            toValue = Number(args, "to", 0f);
            return;
        }
        from = Read();
        switch (kind)
        {
            case Kind.MoveTo: to = (Vector3)args["position"]; break;
            case Kind.ScaleTo: to = (Vector3)args["scale"]; break;
            case Kind.RotateTo:
                to = args.Contains("rotation") ? (Vector3)args["rotation"] : from;
                if (args.Contains("z")) to.z = Number(args, "z", 0f);
                break;
            default: to = (Vector3)args["amount"]; break;
        }
        if (kind == Kind.MoveTo && args.Contains("speed"))
        {
            float speed = Number(args, "speed", 0f);
            duration = speed > 0f ? (to - from).magnitude / speed : 0f;
        }
    }

    // A random offset within the amount, shrinking to nothing at the end.
    private Vector3 Shake(float t)
    {
        float k = 1f - t;
        return new Vector3(to.x * k * UnityEngine.Random.Range(-1f, 1f), to.y * k * UnityEngine.Random.Range(-1f, 1f), to.z * k * UnityEngine.Random.Range(-1f, 1f));
    }

    private Vector3 Read()
    {
        Transform tr = transform;
        switch (Drives(kind))
        {
            case 0: return local ? tr.localPosition : tr.position;
            case 1: return local ? tr.localEulerAngles : tr.eulerAngles;
            default: return tr.localScale;
        }
    }

    private void Write(Vector3 v)
    {
        Transform tr = transform;
        switch (Drives(kind))
        {
            case 0: if (local) tr.localPosition = v; else tr.position = v; break;
            case 1: if (local) tr.localEulerAngles = v; else tr.eulerAngles = v; break;
            default: tr.localScale = v; break;
        }
    }

    // "onupdate"/"oncomplete" by name on "<key>target", which defaults to the tweened object.
    private void Call(string key, object value)
    {
        if (!(args[key] is string method)) return;
        GameObject target = args[key + "target"] as GameObject;
        if (ReferenceEquals(target, null)) target = gameObject;
        if (target) target.SendMessage(method, value);
    }

    private void Finish()
    {
        stopped = true;
        Destroy(this);
    }

    // The usual easing curves, progress p of time t, both 0..1.
    private static float Ease(EaseType e, float t)
    {
        switch (e)
        {
            case EaseType.linear: return t;
            case EaseType.easeInExpo: return t <= 0f ? 0f : MathF.Pow(2f, 10f * t - 10f);
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
            case EaseType.easeInOutExpo:
                if (t <= 0f || t >= 1f) return t;
                return t < 0.5f ? MathF.Pow(2f, 20f * t - 10f) / 2f : (2f - MathF.Pow(2f, -20f * t + 10f)) / 2f;
            case EaseType.easeOutQuart: return 1f - MathF.Pow(1f - t, 4f);
            case EaseType.easeInCirc: return 1f - MathF.Sqrt(1f - t * t);
            case EaseType.easeOutCirc: return MathF.Sqrt(1f - (t - 1f) * (t - 1f));
            case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - MathF.Pow(2f - 2f * t, 3f) / 2f;
            case EaseType.easeInOutQuint: return t < 0.5f ? 16f * MathF.Pow(t, 5f) : 1f - MathF.Pow(2f - 2f * t, 5f) / 2f;
            default: // easeInOutElastic
                if (t <= 0f || t >= 1f) return t;
                float s = MathF.Sin((20f * t - 11.125f) * (2f * MathF.PI / 4.5f));
                return t < 0.5f ? -MathF.Pow(2f, 20f * t - 10f) * s / 2f : MathF.Pow(2f, -20f * t + 10f) * s / 2f + 1f;
        }
    }
}

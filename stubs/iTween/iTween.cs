// Stand-in for iTween: each tween is an iTween component on its GameObject that interpolates over
// the player's simulated time (scaled, or unscaled with "ignoretimescale") and ends at the target
// value; then "oncomplete" is sent by name to "oncompletetarget" (the tween's object by default)
// with "oncompleteparams". Hash keys are read without regard to case. A tween pauses with its
// object and dies with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch }
    public enum LoopType { none, loop, pingPong }

    /// <summary>The arguments of every running tween.</summary>
    public static List<Hashtable> tweens = new List<Hashtable>();

    internal string type = "", method = "";
    Hashtable args;
    float time = 1, delay, elapsed;
    EaseType ease = EaseType.easeOutExpo;
    LoopType loop;
    bool isLocal, ignoreTimeScale, started, paused, reverse;
    Vector3 from, to, last;
    float fromF, toF;
    object fromRaw;
    Space space = Space.Self;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i].ToString().ToLowerInvariant()] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, "move", "to");
    public static void MoveTo(GameObject target, Vector3 position, float time) => MoveTo(target, Hash("position", position, "time", time));
    public static void MoveAdd(GameObject target, Hashtable args) => Launch(target, args, "move", "add");
    public static void MoveBy(GameObject target, Hashtable args) => Launch(target, args, "move", "add");
    public static void RotateTo(GameObject target, Hashtable args) => Launch(target, args, "rotate", "to");
    public static void RotateAdd(GameObject target, Hashtable args) => Launch(target, args, "rotate", "add");
    public static void RotateBy(GameObject target, Hashtable args) { var a = Lower(args); if (a["amount"] is Vector3 v) a["amount"] = v * 360; foreach (var k in new[] { "x", "y", "z" }) if (a.ContainsKey(k)) a[k] = Convert.ToSingle(a[k]) * 360; Launch(target, a, "rotate", "add"); }
    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, args, "scale", "to");
    public static void ScaleTo(GameObject target, Vector3 scale, float time) => ScaleTo(target, Hash("scale", scale, "time", time));
    public static void ScaleAdd(GameObject target, Hashtable args) => Launch(target, args, "scale", "add");
    public static void ScaleBy(GameObject target, Hashtable args) => Launch(target, args, "scale", "by");
    public static void PunchScale(GameObject target, Hashtable args) => Launch(target, args, "punch", "scale");
    public static void PunchPosition(GameObject target, Hashtable args) => Launch(target, args, "punch", "position");
    public static void PunchRotation(GameObject target, Hashtable args) => Launch(target, args, "punch", "rotation");
    public static void ShakePosition(GameObject target, Hashtable args) => Launch(target, args, "shake", "position");
    public static void ShakeScale(GameObject target, Hashtable args) => Launch(target, args, "shake", "scale");
    public static void ValueTo(GameObject target, Hashtable args) => Launch(target, args, "value", "to");
    public static void LookTo(GameObject target, Hashtable args) => Launch(target, args, "look", "to");
    public static void LookTo(GameObject target, Vector3 looktarget, float time) => LookTo(target, Hash("looktarget", looktarget, "time", time));

    static Hashtable Lower(Hashtable args)
    {
        var h = new Hashtable();
        foreach (DictionaryEntry e in args) h[e.Key.ToString().ToLowerInvariant()] = e.Value;
        return h;
    }

    static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        if (target == null) return;
        args = Lower(args);
        args["type"] = type; args["method"] = method;
        // Another tween of the same kind on this object keeps running beside the new one, whereas
        // iTween checks for conflicts on start and stops one of them.
        var tw = target.AddComponent<iTween>();
        tw.type = type; tw.method = method; tw.args = args;
        tw.time = F(args, "time", type == "punch" || type == "shake" ? 1 : 1);
        // A speed is not turned into a duration here, so the tween takes one second, while iTween
        // derives the time from speed and distance.
        if (args.ContainsKey("speed") && !args.ContainsKey("time")) tw.time = 1;
        tw.delay = F(args, "delay", 0);
        if (args["easetype"] is EaseType e) tw.ease = e; else if (args["easetype"] is string es && Enum.TryParse(es, true, out EaseType pe)) tw.ease = pe;
        if (type == "punch" || type == "shake") tw.ease = EaseType.linear;
        if (args["looptype"] is LoopType l) tw.loop = l; else if (args["looptype"] is string ls && Enum.TryParse(ls, true, out LoopType pl)) tw.loop = pl;
        tw.isLocal = args["islocal"] is bool b && b;
        tw.ignoreTimeScale = args["ignoretimescale"] is bool it && it;
        if (args["space"] is Space sp) tw.space = sp;
        tweens.Add(args);
        // With no delay the tween starts inside the launching call, so "onstart" is sent before
        // MoveTo and the like return, while iTween starts the tween from the component's Start.
        if (tw.delay <= 0) tw.Begin();
    }

    static float F(Hashtable args, string key, float def) => args.ContainsKey(key) ? Convert.ToSingle(args[key]) : def;

    Vector3 Axes(Vector3 current, string vectorKey)
    {
        if (args[vectorKey] is Vector3 v) return v;
        if (args[vectorKey] is Transform t) return vectorKey == "position" ? (isLocal ? t.localPosition : t.position) : vectorKey == "rotation" ? (isLocal ? t.localEulerAngles : t.eulerAngles) : t.localScale;
        return new Vector3(F(args, "x", current.x), F(args, "y", current.y), F(args, "z", current.z));
    }
    Vector3 Amount() => args["amount"] is Vector3 v ? v : new Vector3(F(args, "x", 0), F(args, "y", 0), F(args, "z", 0));

    Vector3 Position { get => isLocal ? transform.localPosition : transform.position; set { if (isLocal) transform.localPosition = value; else transform.position = value; } }
    Vector3 Euler { get => isLocal ? transform.localEulerAngles : transform.eulerAngles; set { if (isLocal) transform.localEulerAngles = value; else transform.eulerAngles = value; } }

    void Begin()
    {
        started = true;
        Send("onstart", "onstarttarget", "onstartparams");
        switch (type + method)
        {
            case "moveto": from = Position; to = Axes(from, "position"); break;
            case "moveadd": to = Amount(); last = Vector3.zero; break;
            case "rotateto":
                from = Euler; to = Axes(from, "rotation");
                for (int i = 0; i < 3; i++) to[i] = from[i] + Mathf.DeltaAngle(from[i], to[i]);
                break;
            case "rotateadd": to = Amount(); last = Vector3.zero; break;
            case "scaleto": from = transform.localScale; to = Axes(from, "scale"); break;
            case "scaleadd": from = transform.localScale; to = from + Amount(); break;
            case "scaleby": from = transform.localScale; to = Vector3.Scale(from, Amount()); break;
            case "punchscale": from = transform.localScale; to = Amount(); break;
            case "punchposition": from = transform.localPosition; to = Amount(); break;
            case "punchrotation": from = transform.localEulerAngles; to = Amount(); break;
            case "shakeposition": from = transform.localPosition; to = Amount(); break;
            case "shakescale": from = transform.localScale; to = Amount(); break;
            case "lookto":
                {
                    from = transform.eulerAngles;
                    Vector3 at = args["looktarget"] is Transform lt ? lt.position : args["looktarget"] is Vector3 lv ? lv : transform.position + transform.forward;
                    to = Quaternion.LookRotation(at - transform.position).eulerAngles;
                    for (int i = 0; i < 3; i++) to[i] = from[i] + Mathf.DeltaAngle(from[i], to[i]);
                    break;
                }
            case "valueto":
                // Only Vector3, Vector2, Color and numbers are handled here. A Rect, which
                // iTween's ValueTo accepts, reaches Convert.ToSingle and throws.
                fromRaw = args["from"];
                if (fromRaw is Vector3 fv) { from = fv; to = (Vector3)args["to"]; }
                else if (fromRaw is Vector2 f2) { from = f2; to = (Vector2)args["to"]; }
                else if (fromRaw is Color fc) { from = new Vector3(fc.r, fc.g, fc.b); fromF = fc.a; var tc = (Color)args["to"]; to = new Vector3(tc.r, tc.g, tc.b); toF = tc.a; }
                else { fromF = Convert.ToSingle(fromRaw); toF = Convert.ToSingle(args["to"]); }
                break;
        }
    }

    void Update()
    {
        if (paused) return;
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!started)
        {
            delay -= dt;
            if (delay > 0) return;
            dt = -delay;
            Begin();
        }
        elapsed += dt;
        float p = time <= 0 ? 1 : Mathf.Clamp01(elapsed / time);
        Apply(reverse ? 1 - p : p);
        if (p < 1) return;
        if (loop == LoopType.none)
        {
            Dispose();
            Send("oncomplete", "oncompletetarget", "oncompleteparams");
            return;
        }
        elapsed = 0;
        if (loop == LoopType.pingPong) reverse = !reverse;
        else if (method == "add") last = Vector3.zero;
        Send("oncomplete", "oncompletetarget", "oncompleteparams");
    }

    void Apply(float p)
    {
        float e = Ease(ease, p);
        switch (type + method)
        {
            case "moveto": Position = Vector3.LerpUnclamped(from, to, e); break;
            case "moveadd": { var now = to * e; transform.Translate(now - last, space); last = now; break; }
            case "rotateto": case "lookto": Euler = Vector3.LerpUnclamped(from, to, e); break;
            case "rotateadd": { var now = to * e; transform.Rotate(now - last, space); last = now; break; }
            case "scaleto": case "scaleadd": case "scaleby": transform.localScale = Vector3.LerpUnclamped(from, to, e); break;
            case "punchscale": transform.localScale = from + to * Punch(p); break;
            case "punchposition": transform.localPosition = from + to * Punch(p); break;
            case "punchrotation": transform.localEulerAngles = from + to * Punch(p); break;
            case "shakeposition": transform.localPosition = p >= 1 ? from : from + Vector3.Scale(to, UnityEngine.Random.insideUnitSphere) * (1 - p); break;
            case "shakescale": transform.localScale = p >= 1 ? from : from + Vector3.Scale(to, UnityEngine.Random.insideUnitSphere) * (1 - p); break;
            case "valueto":
                {
                    object value;
                    if (fromRaw is Vector3) value = Vector3.LerpUnclamped(from, to, e);
                    else if (fromRaw is Vector2) value = (Vector2)Vector3.LerpUnclamped(from, to, e);
                    else if (fromRaw is Color) { var c = Vector3.LerpUnclamped(from, to, e); value = new Color(c.x, c.y, c.z, fromF + (toF - fromF) * e); }
                    else value = fromF + (toF - fromF) * e;
                    // Only ValueTo sends "onupdate" here, while iTween sends it every frame for
                    // every tween type.
                    var target = args["onupdatetarget"] as GameObject ?? gameObject;
                    if (args["onupdate"] is string name && target) target.SendMessage(name, value, SendMessageOptions.DontRequireReceiver);
                    break;
                }
        }
    }

    /// <summary>
    /// This is a sine of two full cycles whose size falls linearly to zero: p = 0.125 gives
    /// sin(π/2)·0.875 = 0.875. iTween's punch curve has a different shape.
    /// </summary>
    static float Punch(float p) => p >= 1 ? 0 : (float)Math.Sin(p * Math.PI * 4) * (1 - p);

    void Send(string key, string targetKey, string paramsKey)
    {
        if (!(args[key] is string name)) return;
        var target = args[targetKey] as GameObject ?? gameObject;
        if (target) target.SendMessage(name, args[paramsKey], SendMessageOptions.DontRequireReceiver);
    }

    void Dispose()
    {
        tweens.Remove(args);
        Destroy(this);
        enabled = false;
    }
    void OnDestroy() => tweens.Remove(args);

    bool Matches(string name) => name == null || (type + method).StartsWith(name.ToLowerInvariant()) || (args["name"] as string) == name;
    static IEnumerable<iTween> On(GameObject go, bool children) => (children ? go.GetComponentsInChildren<iTween>(true) : go.GetComponents<iTween>()).Where(t => t.enabled);

    public static void Stop() { foreach (var t in FindObjectsOfType<iTween>()) t.Dispose(); }
    public static void Stop(GameObject target) { if (target) foreach (var t in On(target, false).ToArray()) t.Dispose(); }
    public static void Stop(GameObject target, bool includechildren) { if (target) foreach (var t in On(target, includechildren).ToArray()) t.Dispose(); }
    public static void Stop(GameObject target, string type) { if (target) foreach (var t in On(target, false).Where(t => t.Matches(type)).ToArray()) t.Dispose(); }
    public static void StopByName(string name) { foreach (var t in FindObjectsOfType<iTween>().Where(t => (t.args["name"] as string) == name)) t.Dispose(); }
    /// <summary>
    /// Pausing only sets a flag and leaves the component enabled, while iTween disables the
    /// component.
    /// </summary>
    public static void Pause(GameObject target, string type, bool includechildren) { if (target) foreach (var t in On(target, includechildren).Where(t => t.Matches(type))) t.paused = true; }
    public static void Pause(GameObject target) { if (target) foreach (var t in On(target, false)) t.paused = true; }
    public static void Resume(GameObject target, string type, bool includechildren) { if (target) foreach (var t in On(target, includechildren).Where(t => t.Matches(type))) t.paused = false; }
    public static void Resume(GameObject target) { if (target) foreach (var t in On(target, false)) t.paused = false; }
    public static int Count() => FindObjectsOfType<iTween>().Count(t => t.enabled);
    public static int Count(GameObject target) => target ? On(target, false).Count() : 0;
    public static int Count(GameObject target, string type) => target ? On(target, false).Count(t => t.Matches(type)) : 0;

    /// <summary>The same curves as DOTween's: easeInQuad is InQuad, spring the elastic ease out, linear and punch straight.</summary>
    static float Ease(EaseType e, float t) => DG.Tweening.Tween.Evaluate(
        e == EaseType.spring ? DG.Tweening.Ease.OutElastic : e == EaseType.punch ? DG.Tweening.Ease.Linear
        : (DG.Tweening.Ease)Enum.Parse(typeof(DG.Tweening.Ease), e.ToString().Replace("ease", ""), true), t);
}

/// <summary>
/// A tween set up in the scene or prefab (here: in the scene file) under a name, played by the
/// scripts with iTweenEvent.GetEvent(go, name).Play(). Its values are the iTween hash keys the
/// event sets; a zero or empty value is left out.
/// </summary>
public class iTweenEvent : MonoBehaviour
{
    public enum TweenType { MoveTo, MoveAdd, MoveBy, RotateTo, RotateAdd, RotateBy, ScaleTo, ScaleAdd, ScaleBy, PunchScale, PunchPosition, PunchRotation, ShakePosition, ShakeScale, ValueTo, LookTo }
    public string tweenName = "";
    public TweenType type = TweenType.MoveTo;
    public bool playAutomatically;
    public float delay;
    // The event's values.
    public Vector3 position, rotation, scale, amount;
    public bool usePosition, useRotation, useScale, useAmount, islocal, ignoretimescale;
    public float time = 1, from, to;
    public iTween.EaseType easetype = iTween.EaseType.easeOutExpo;
    public iTween.LoopType looptype = iTween.LoopType.none;
    public string oncomplete = "", oncompleteparams = "", onupdate = "", onstart = "";
    public GameObject oncompletetarget, onupdatetarget;

    public static iTweenEvent GetEvent(GameObject obj, string name)
    {
        var ev = obj.GetComponents<iTweenEvent>().FirstOrDefault(e => e.tweenName == name);
        if (ev == null) throw new ArgumentException("No tween with the name '" + name + "' could be found on the GameObject named '" + obj.name + "'");
        return ev;
    }

    void Start() { if (playAutomatically) Play(); }

    public void Play()
    {
        var h = iTween.Hash("time", time, "delay", delay, "easetype", easetype, "looptype", looptype, "islocal", islocal, "ignoretimescale", ignoretimescale);
        if (usePosition) h["position"] = position;
        if (useRotation) h["rotation"] = rotation;
        if (useScale) h["scale"] = scale;
        if (useAmount) h["amount"] = amount;
        if (type == TweenType.ValueTo) { h["from"] = from; h["to"] = to; }
        if (oncomplete.Length > 0) h["oncomplete"] = oncomplete;
        if (oncompleteparams.Length > 0) h["oncompleteparams"] = oncompleteparams;
        if (oncompletetarget != null) h["oncompletetarget"] = oncompletetarget;
        if (onupdate.Length > 0) h["onupdate"] = onupdate;
        if (onupdatetarget != null) h["onupdatetarget"] = onupdatetarget;
        if (onstart.Length > 0) h["onstart"] = onstart;
        typeof(iTween).GetMethod(type.ToString(), new[] { typeof(GameObject), typeof(Hashtable) }).Invoke(null, new object[] { gameObject, h });
    }

    public void Stop() => iTween.Stop(gameObject, type.ToString());
}

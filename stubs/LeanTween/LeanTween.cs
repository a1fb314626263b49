// Stand-in for LeanTween: tweens of a value, a local x or y, a scale, a canvas group's alpha and a
// z rotation, run each frame on scaled time with the named eases, a delay, and update and complete
// callbacks. A tween whose object is destroyed ends quietly.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    internal UnityEngine.Object owner;
    internal Func<Vector3> read;
    internal Action<Vector3> write;
    internal Vector3 from, to;
    internal float time, delay, passed;
    internal bool started;
    Func<float, float> ease = t => t;
    Action<float> onUpdate;
    Action onComplete;
    Action<object> onCompleteObject;

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        this.onUpdate = onUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnComplete(Action<object> onComplete)
    {
        onCompleteObject = onComplete;
        return this;
    }

    public LTDescr setEaseOutQuart() => Ease(t => 1 - Mathf.Pow(1 - t, 4));
    public LTDescr setEaseOutQuint() => Ease(t => 1 - Mathf.Pow(1 - t, 5));
    public LTDescr setEaseInOutQuad() => Ease(t => t < 0.5f ? 2 * t * t : 1 - Mathf.Pow(-2 * t + 2, 2) / 2);
    public LTDescr setEaseInOutSine() => Ease(t => -(Mathf.Cos(Mathf.PI * t) - 1) / 2);

    public LTDescr setEaseOutBack()
    {
        const float s = 1.70158f;
        return Ease(t => 1 + (s + 1) * Mathf.Pow(t - 1, 3) + s * Mathf.Pow(t - 1, 2));
    }

    public LTDescr setEaseInOutBack()
    {
        const float s = 1.70158f * 1.525f;
        return Ease(t => t < 0.5f
            ? Mathf.Pow(2 * t, 2) * ((s + 1) * 2 * t - s) / 2
            : (Mathf.Pow(2 * t - 2, 2) * ((s + 1) * (t * 2 - 2) + s) + 2) / 2);
    }

    LTDescr Ease(Func<float, float> f)
    {
        ease = f;
        return this;
    }

    /// <summary>
    /// Advances the tween; returns false once it has ended.
    /// </summary>
    internal bool Tick(float dt)
    {
        if (owner == null) return false;
        if (delay > 0)
        {
            delay -= dt;
            return true;
        }
        if (!started)
        {
            started = true;
            if (read != null) from = read();
        }
        passed += dt;
        float k = time <= 0 ? 1 : Mathf.Clamp01(passed / time);
        Vector3 v = from + (to - from) * ease(k);
        if (write != null) write(v);
        if (onUpdate != null) onUpdate(v.x);
        if (k < 1) return true;
        if (onComplete != null) onComplete();
        // Always called with null, as this stub has no setOnCompleteParam to give LeanTween's
        // completion parameter.
        if (onCompleteObject != null) onCompleteObject(null);
        return false;
    }
}

public class LeanTween : MonoBehaviour
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTween runner;

    static LTDescr Add(UnityEngine.Object owner, Func<Vector3> read, Action<Vector3> write, Vector3 to, float time)
    {
        if (runner == null)
        {
            tweens.Clear();
            GameObject g = new GameObject("~LeanTween");
            DontDestroyOnLoad(g);
            runner = g.AddComponent<LeanTween>();
        }
        LTDescr d = new LTDescr { owner = owner, read = read, write = write, to = to, time = time };
        tweens.Add(d);
        return d;
    }

    void Update()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!d.Tick(Time.deltaTime)) tweens.Remove(d);
        }
    }

    public static LTDescr value(float from, float to, float time)
    {
        LTDescr d = Add(runner, null, null, new Vector3(to, 0, 0), time);
        d.owner = runner;
        d.from = new Vector3(from, 0, 0);
        return d;
    }

    public static LTDescr moveLocalX(GameObject g, float to, float time)
    {
        Transform t = g.transform;
        return Add(g, () => new Vector3(t.localPosition.x, 0, 0), v => t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z), new Vector3(to, 0, 0), time);
    }

    public static LTDescr moveLocalY(GameObject g, float to, float time)
    {
        Transform t = g.transform;
        return Add(g, () => new Vector3(t.localPosition.y, 0, 0), v => t.localPosition = new Vector3(t.localPosition.x, v.x, t.localPosition.z), new Vector3(to, 0, 0), time);
    }

    public static LTDescr scale(GameObject g, Vector3 to, float time)
    {
        Transform t = g.transform;
        return Add(g, () => t.localScale, v => t.localScale = v, to, time);
    }

    public static LTDescr alphaCanvas(CanvasGroup group, float to, float time)
    {
        return Add(group, () => new Vector3(group.alpha, 0, 0), v => group.alpha = v.x, new Vector3(to, 0, 0), time);
    }

    public static LTDescr rotateZ(GameObject g, float to, float time)
    {
        Transform t = g.transform;
        return Add(g, () => new Vector3(t.localEulerAngles.z, 0, 0), v => t.localEulerAngles = new Vector3(t.localEulerAngles.x, t.localEulerAngles.y, v.x), new Vector3(to, 0, 0), time);
    }
}

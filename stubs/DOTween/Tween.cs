// Stand-in for DOTween: tweens, sequences and the hidden runner that plays them once a frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float duration, elapsed, loopPos; // duration of one loop; elapsed counts all loops
        internal int loops = 1, loopIndex;
        internal Ease ease = Ease.OutQuad;
        internal object target;
        internal TweenCallback onComplete, onKill;
        internal bool active = true, started, finished;
        internal Sequence parent;
        internal readonly int createdFrame = Time.frameCount;

        internal Tween() { TweenManager.Add(this); }

        // A nested tween lives as long as the outermost sequence that plays it.
        internal bool Alive => active && (parent == null || parent.Alive);

        public bool IsPlaying() => active;

        public float Duration(bool includeLoops = true) =>
            !includeLoops ? duration : loops < 0 ? float.PositiveInfinity : duration * loops;

        // Kill(true) first puts the tween at its end (inner callbacks are not fired) and fires OnComplete.
        public void Kill(bool complete = false)
        {
            if (!active) return;
            active = false;
            TweenManager.tweens.Remove(this);
            if (complete) { ToEnd(); onComplete?.Invoke(); }
            onKill?.Invoke();
        }

        internal void Begin()
        {
            if (started) return;
            started = true;
            Startup();
        }

        // Moves forward by dt, restarting loops as needed; sets finished at the end of the last loop.
        internal void Advance(float dt)
        {
            Begin();
            elapsed += dt;
            while (true)
            {
                float to = loopPos + dt;
                if (to < duration) { loopPos = to; Goto(to); return; }
                loopPos = duration;
                Goto(duration);
                if (!Alive) return;
                dt = to - duration;
                if (loops >= 0 && ++loopIndex >= loops) { finished = true; return; }
                Rewind();
                loopPos = 0;
                if (duration <= 0) return;
            }
        }

        // Back to the state before the first advance, keeping the start values already taken.
        internal void Reset()
        {
            elapsed = loopPos = 0;
            loopIndex = 0;
            finished = false;
            Rewind();
        }

        internal virtual void Startup() { }
        internal virtual void Rewind() { }
        internal abstract void Goto(float t);
        internal abstract void ToEnd();
    }

    public abstract class Tweener : Tween
    {
        internal override void Goto(float t) => Render(EaseManager.Evaluate(ease, duration > 0 ? t / duration : 1));
        internal override void ToEnd() { Begin(); Render(1); }
        internal abstract void Render(float p);
    }

    public sealed class Sequence : Tween
    {
        class Part { public float at; public Tween tween; public TweenCallback callback; public bool done; }

        readonly List<Part> parts = new List<Part>(); // sorted by position, then by order added

        internal Sequence() { ease = Ease.Linear; }

        Sequence Add(float at, Tween t, TweenCallback callback)
        {
            if (t != null) { TweenManager.tweens.Remove(t); t.parent = this; }
            duration = Mathf.Max(duration, at + (t != null ? t.Duration() : 0));
            int i = parts.Count;
            while (i > 0 && parts[i - 1].at > at) i--;
            parts.Insert(i, new Part { at = at, tween = t, callback = callback });
            return this;
        }

        public Sequence Append(Tween t) => Add(duration, t, null);
        public Sequence AppendCallback(TweenCallback callback) => Add(duration, null, callback);
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence Insert(float atPosition, Tween t) => Add(atPosition, t, null);
        public Sequence InsertCallback(float atPosition, TweenCallback callback) => Add(atPosition, null, callback);

        // Plays every part reached by time t, in order; parts not reached yet are left untouched.
        internal override void Goto(float t)
        {
            if (ease != Ease.Linear && duration > 0) t = EaseManager.Evaluate(ease, t / duration) * duration;
            for (int i = 0; i < parts.Count; i++)
            {
                Part p = parts[i];
                if (t < p.at) break;
                if (p.done) continue;
                if (p.callback != null) { p.done = true; p.callback(); }
                else
                {
                    p.tween.Advance(t - p.at - p.tween.elapsed);
                    if (p.tween.finished) { p.done = true; p.tween.onComplete?.Invoke(); }
                }
                if (!Alive) return;
            }
        }

        internal override void ToEnd()
        {
            foreach (Part p in parts)
                if (!p.done && p.tween != null) p.tween.ToEnd();
        }

        internal override void Rewind()
        {
            foreach (Part p in parts) { p.done = false; p.tween?.Reset(); }
        }
    }

    static class TweenManager
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        internal static DOTweenComponent runner;

        internal static void EnsureRunner()
        {
            if (runner == null) runner = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
        }

        internal static void Add(Tween t)
        {
            EnsureRunner();
            tweens.Add(t);
        }

        // A tween plays from the frame after it was created; a finished one fires OnComplete, then OnKill.
        internal static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.createdFrame == Time.frameCount) continue;
                t.Advance(Time.deltaTime);
                if (!t.finished || !t.active) continue;
                t.active = false;
                tweens.Remove(t);
                t.onComplete?.Invoke();
                t.onKill?.Invoke();
            }
        }

        // The runner is gone (e.g. its scene was unloaded): every tween ends without callbacks.
        internal static void Drop()
        {
            foreach (Tween t in tweens) t.active = false;
            tweens.Clear();
        }
    }

    class DOTweenComponent : MonoBehaviour
    {
        void Update() => TweenManager.Update();

        void OnDestroy()
        {
            if (ReferenceEquals(TweenManager.runner, this)) TweenManager.Drop();
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly DOGetter<T1> getter;
        readonly DOSetter<T1> setter;
        readonly T2 endValue;
        readonly Func<T1, T2, float, T1> lerp; // (start, end, eased progress) -> value
        T1 startValue;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Startup() => startValue = getter();
        internal override void Render(float p) => setter(lerp(startValue, endValue, p));
    }
}

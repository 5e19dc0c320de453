// Small replacement for the DOTween plug-in (DG.Tweening): Tween, Tweener, Sequence and the enums and callback type the game uses.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad }

    public enum LoopType { Restart, Yoyo }

    /// <summary>Fast: the rotation takes the shortest way, never more than 360 degrees; FastBeyond360: full turns are kept.</summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public enum ScrambleMode { None, Numerals }

    /// <summary>A value change over time, or a sequence of them. Live tweens are advanced by the runner every frame by the frame time.</summary>
    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal float duration;          // a speed until start-up when speed-based
        internal int loops = 1;           // -1: forever
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal bool isSpeedBased;
        internal bool isRelative;
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;
        internal bool killed;
        private bool started;
        private bool completed;
        private float elapsed;            // seconds since it began, delay included

        internal Tween() { }

        /// <summary>Length with delay and loops (infinite when looping forever); known before start-up unless speed-based.</summary>
        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; } }

        /// <summary>Takes the start values (and the duration of a speed-based tween) when the tween begins, after its delay.</summary>
        internal abstract void Startup();

        /// <summary>Shows the state at a time within one loop (0..duration, already turned back on a yoyo's return).</summary>
        internal abstract void Render(float time);

        /// <summary>Runner step: advances by dt; true once the tween has completed.</summary>
        internal bool Advance(float dt)
        {
            elapsed += dt;
            return Goto(elapsed);
        }

        /// <summary>Moves to a time since the tween began (delay included); fires OnUpdate, and OnComplete once at the end. True once complete.</summary>
        internal bool Goto(float time)
        {
            if (killed || completed) return true;
            if (time < delay) return false;
            if (!started)
            {
                started = true;
                Startup();
            }
            float p = time - delay;
            bool finished;
            int loop;
            float local;
            if (duration <= 0f)
            {
                finished = true;
                loop = loops > 0 ? loops - 1 : 0;
                local = 0f;
            }
            else
            {
                loop = (int)(p / duration);
                local = p - loop * duration;
                finished = loops >= 0 && loop >= loops;
                if (finished)
                {
                    loop = loops - 1;
                    local = duration;
                }
            }
            bool backwards = loopType == LoopType.Yoyo && loop % 2 == 1;
            Render(backwards ? duration - local : local);
            if (onUpdate != null) onUpdate();
            if (finished && !completed)
            {
                completed = true;
                if (onComplete != null) onComplete();
            }
            return finished;
        }

        /// <summary>Back to its start values (those taken at its first start) and playing again from the beginning, delay included.</summary>
        internal void Restart()
        {
            elapsed = 0f;
            completed = false;
            killed = false;
            if (started) Render(0f);
            DOTween.Add(this);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                default: return -t * (t - 2f);   // OutQuad, DOTween's default
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() { }
    }

    /// <summary>Tweens and callbacks placed on one timeline. Its nested tweens take their start values when the timeline reaches them.</summary>
    public sealed class Sequence : Tween
    {
        private class Entry
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        private readonly List<Entry> entries = new List<Entry>();
        private float lastStart;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t) { return Add(t, duration); }

        /// <summary>Runs the tween at the same time as the last one appended or joined.</summary>
        public Sequence Join(Tween t) { return Add(t, lastStart); }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            entries.Add(new Entry { at = duration, callback = callback });
            return this;
        }

        private Sequence Add(Tween t, float at)
        {
            DOTween.Remove(t);   // the sequence drives it from now on
            entries.Add(new Entry { at = at, tween = t });
            lastStart = at;
            duration = Mathf.Max(duration, at + t.FullDuration);
            return this;
        }

        internal override void Startup() { }

        internal override void Render(float time)
        {
            foreach (Entry e in entries)
            {
                if (time < e.at) continue;
                if (e.tween != null)
                    e.tween.Goto(time - e.at);
                else if (!e.fired)
                {
                    e.fired = true;
                    e.callback();
                }
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween of one value of type T, read and written through a getter and a setter.</summary>
    public sealed class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly T endValue;
        private readonly System.Func<T, T, float, T> lerp;
        internal System.Func<T, T, T> add;              // for relative tweens
        internal System.Func<T, T, float> distance;     // for speed-based tweens
        internal System.Func<T, T> endFrom;             // when the end depends on the start (rotation's shortest way)
        internal System.Func<T, T> snap;                // SetOptions(snapping)
        private T start, end;

        internal TweenerCore(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, System.Func<T, T, float, T> lerp)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            DOTween.Add(this);
        }

        internal override void Startup()
        {
            start = getter();
            if (endFrom != null) end = endFrom(start);
            else if (isRelative && add != null) end = add(start, endValue);
            else end = endValue;
            if (isSpeedBased)
                duration = duration > 0f && distance != null ? distance(start, end) / duration : 0f;
        }

        internal override void Render(float time)
        {
            float f = duration > 0f ? Evaluate(ease, time / duration) : 1f;
            T value = lerp(start, end, f);
            if (snap != null) value = snap(value);
            setter(value);
        }
    }
}

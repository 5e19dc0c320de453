// Small replacement for the DOTween plug-in (DG.Tweening.DOTween): makes tweens and runs every live one on the engine's frame loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static GameObject runner;

        static DOTween()
        {
            Engine.Resetting += () =>
            {
                tweens.Clear();
                runner = null;
            };
        }

        public static DG.Tweening.Sequence Sequence()
        {
            var s = new DG.Tweening.Sequence();
            Add(s);
            return s;
        }

        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweens.FloatTween(null, getter, setter, endValue, duration);
        }

        /// <summary>Makes the tween live (run by the runner); the runner object is made on first use and kept across scene loads.</summary>
        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                runner = new GameObject("[DOTween]");
                runner.AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(runner);
            }
            if (!tweens.Contains(t)) tweens.Add(t);
        }

        /// <summary>Stops the runner from advancing the tween (it was nested in a sequence, or killed).</summary>
        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        internal static int KillByTarget(object target)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
                if (ReferenceEquals(t.target, target))
                {
                    t.killed = true;
                    tweens.Remove(t);
                    count++;
                }
            return count;
        }

        /// <summary>One frame: advances every tween that was live when it began; completed and killed ones leave the list.</summary>
        internal static void Update(float deltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed || !tweens.Contains(t)) continue;
                // As DOTween's safe mode does, a tween whose target was destroyed is killed.
                UnityEngine.Object unityTarget = t.target as UnityEngine.Object;
                if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
                {
                    t.killed = true;
                    tweens.Remove(t);
                    continue;
                }
                bool done;
                try
                {
                    done = t.Advance(deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    tweens.Remove(t);
                    if (Engine.ThrowScriptExceptions) throw;
                    continue;
                }
                if (done) tweens.Remove(t);
            }
        }
    }

    /// <summary>The hidden runner component: each frame it advances the live tweens by the scaled frame time.</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }
}

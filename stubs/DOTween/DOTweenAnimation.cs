// Small replacement for the DOTween Pro plug-in (DG.Tweening.DOTweenAnimation): a component that holds one tween set up in the scene (an id, a kind, an end value) and makes it when it starts.
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    /// <summary>What a DOTweenAnimation tweens: the scale of its transform, or the Text on its object.</summary>
    public enum DOTweenAnimationType { None, Scale, Text }
}

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public string id = "";
        public DOTweenAnimationType animationType;
        public float duration = 1f;
        public int loops = 1;
        /// <summary>When false, the tween is made only when DORestartById asks for it.</summary>
        public bool autoPlay = true;
        public Vector3 endValueV3;          // Scale
        public string endValueString = "";  // Text (typed into the Text on this object)
        public UnityEvent onComplete = new UnityEvent();

        private Tween tween;

        private void Start()
        {
            if (autoPlay && tween == null) CreateTween();
        }

        /// <summary>Restarts this component's tween when its id is the one given (making it if it was never made).</summary>
        public void DORestartById(string id)
        {
            if (this.id != id) return;
            if (tween == null) CreateTween();
            else tween.Restart();
        }

        private void CreateTween()
        {
            switch (animationType)
            {
                case DOTweenAnimationType.Scale:
                    tween = transform.DOScale(endValueV3, duration);
                    break;
                case DOTweenAnimationType.Text:
                    tween = GetComponent<Text>().DOText(endValueString, duration, true, ScrambleMode.None);
                    break;
                default:
                    return;
            }
            tween.SetLoops(loops, LoopType.Restart).OnComplete(() => onComplete.Invoke());
        }
    }
}

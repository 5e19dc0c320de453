// Stand-in for the Unity engine (Animator, AnimatorStateInfo, RuntimeAnimatorController, StateMachineBehaviour): keeps the triggers set and the state it was told to play; no clips run.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullCompletely = 2
    }

    /// <summary>An animator controller asset; here only a named object the game assigns and compares.</summary>
    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>A script on an animator state. No state machine runs here, so nothing calls it but a test.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        readonly string stateName;

        internal AnimatorStateInfo(string stateName, float normalizedTime)
        {
            this.stateName = stateName;
            this.normalizedTime = normalizedTime;
        }

        /// <summary>Where the state is: 0 at its start, 1 at its end.</summary>
        public float normalizedTime { get; }

        /// <summary>The state's clip length in seconds; no clips ship here, so every state lasts one second.</summary>
        public float length => 1f;

        /// <summary>True for the state's name, bare or with its layer ("Base Layer.Reload").</summary>
        public bool IsName(string name)
        {
            string state = stateName ?? "";
            return name == state || name == "Base Layer." + state;
        }
    }

    /// <summary>
    /// Holds what the game sets: triggers stay set until ResetTrigger (no transitions consume them), and the
    /// current state is the one last given to Play, at the normalized time Play was given. A test moves the
    /// animation on by calling Play itself, e.g. Play("Reload", 0, 0.96f).
    /// </summary>
    public class Animator : Behaviour
    {
        readonly HashSet<string> triggers = new HashSet<string>();
        string state = "";
        float normalizedTime;

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }

        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }

        /// <summary>As in Unity, a trigger reads as a bool that is true while set.</summary>
        public bool GetBool(string name) { return triggers.Contains(name); }

        /// <summary>
        /// Enters the state. Without a normalized time, a state already playing keeps its time and a new one
        /// starts at 0, as in Unity.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (float.IsNegativeInfinity(normalizedTime))
                normalizedTime = stateName == state ? this.normalizedTime : 0f;
            state = stateName;
            this.normalizedTime = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(state, normalizedTime); }
    }
}

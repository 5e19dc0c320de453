/*
 * Picks one animator trigger at random, weighted by the matching StateFrequency entry, each time
 * the attached state is entered.
 */
using UnityEngine;

public class RandomAnimator : StateMachineBehaviour {
    public string[] States = new string[] {"Idle", "LookAround", "Prepare"};
    public int[] StateFrequency = new int[] {50, 50, 10};

    /// <summary>
    /// -1 marks the sum as not yet computed; it is summed once on first entry and kept after.
    /// </summary>
    private int TotalFrequency = -1;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (TotalFrequency == -1)
            InitTotalFrequency();

        // With weights 50, 50, 10 the total is 110 and Random.Range returns 0 to 109: 0-49 fires
        // Idle, 50-99 LookAround, 100-109 Prepare.
        var randomValue = Random.Range(0, TotalFrequency);

        var selectedState = 0;
        var endLimit = 0;
        foreach (var freq in StateFrequency) {
            endLimit += freq;
            if (randomValue < endLimit) {
                break;
            }

            selectedState++;
        }

        animator.SetTrigger(States[selectedState]);
    }

    private void InitTotalFrequency() {
        TotalFrequency = 0;
        foreach (var freq in StateFrequency) {
            TotalFrequency += freq;
        }
    }
}

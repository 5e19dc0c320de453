/*
 * Shows a kill message as two player rows, one for the killer and one for the victim.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessagePlayerKilledDisplay : MonoBehaviour
{
    [SerializeField]
    private MessagePlayerInfoDisplay killerDisplay;

    [SerializeField]
    private MessagePlayerInfoDisplay victimDisplay;

    public void DisplayKillMessage(PlayerInGame killer, PlayerInGame victim)
    {
        killerDisplay.DisplayPlayerInfo(killer);
        victimDisplay.DisplayPlayerInfo(victim);
    }

    /// <summary>
    /// Forces both rows to recompute their layout now rather than at the end of the frame, so their
    /// sizes reflect newly set names and avatars.
    /// </summary>
    public void RebuildLayout()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(killerDisplay.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(victimDisplay.GetComponent<RectTransform>());
    }
}

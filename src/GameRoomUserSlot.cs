/*
 * Switches one party slot between three looks: an empty placeholder, an occupied card, or nothing
 * at all. Inside an occupied card it also switches between a waiting button and a ready marker.
 * The card is filled either from the logged-in user, who starts with the waiting button hidden, or
 * from another GameRoomPlayer, who starts out waiting. The play button is left to the caller.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameRoomUserSlot : MonoBehaviour
{
    public GameObject EmptySlot;

    public GameObject OccupiedSlot;

    [Header("Player Display")]
    public GameRoomUserDisplay InfoDisplay;
    public MainMenuCharacterModel UserModel;

    [Header("Buttons")]
    public Button ButtonPlay;
    public Button ButtonWaiting;

    [Header("")]
    public GameObject ObjectReady;

    public void DisplayLocalUser()
    {
        DisplayOccupied();
        InfoDisplay.DisplayLocalUserInfo();
        UserModel.BuildCharacterModelFromLocalUser();
        ButtonWaiting.gameObject.SetActive(false);
        ObjectReady.SetActive(false);
    }

    public void DisplayGameRoomPlayer(GameRoomPlayer player)
    {
        DisplayOccupied();
        InfoDisplay.DisplayGameRoomPlayerInfo(player);
        UserModel.BuildCharacterModelFromGameRoomPlayer(player);
        ButtonWaiting.gameObject.SetActive(true);
        ObjectReady.SetActive(false);
    }

    /// <summary>
    /// joined shows the ready marker, otherwise the waiting button, so exactly one of the two is
    /// visible.
    /// </summary>
    public void DisplayJoinStatus(bool joined)
    {
        ButtonWaiting.gameObject.SetActive(!joined);
        ObjectReady.SetActive(joined);
    }

    public void OnPlayerJoined()
    {
        ButtonWaiting.gameObject.SetActive(false);
        ObjectReady.SetActive(true);
    }

    public void ResetJoinStatus()
    {
        ButtonWaiting.gameObject.SetActive(true);
        ObjectReady.SetActive(false);
    }

    public void DisplayEmpty()
    {
        EmptySlot.SetActive(true);
        OccupiedSlot.SetActive(false);
    }

    /// <summary>
    /// Unlike DisplayEmpty, this also hides the placeholder. PartyDialogController calls it on
    /// every slot when the room has an owner, before filling the occupied ones.
    /// </summary>
    public void DisplayNothing()
    {
        EmptySlot.SetActive(false);
        OccupiedSlot.SetActive(false);
    }

    private void DisplayOccupied()
    {
        EmptySlot.SetActive(false);
        OccupiedSlot.SetActive(true);
    }
}

/*
 * Drives the pay-to-respawn panel. It shows the player's rubies and enables the button when a
 * respawn is affordable or free. On press it charges the server's respawn cost and asks the server
 * to respawn the player.
 */
using UnityEngine;
using UnityEngine.UI;

public class RespawnForDiamonds : MonoBehaviour {
    public Text DiamondsDisplay;

    public Button RespawnButton;
    public Text RespawnCostText;
    public int respawnCost = 15;

    private PlayerHUD playerHUD;
    private ResourceManager resourceManager;
    private GameplayServerConnector serverConnector;

    void Awake() {
        playerHUD = GetComponentInParent<PlayerHUD>();
        resourceManager = FindObjectOfType<ResourceManager>();
        serverConnector = FindObjectOfType<GameplayServerConnector>();

        // Players with the FreeRespawn ability see a cost of 0.
        RespawnCostText.text = SmartFoxConnection.LoggedInUser.HasAbility(Constants.AbilityType.FreeRespawn) ? "0" : SmartFoxConnection.ServerData.CostRespawn.ToString();
    }
	
    public void UpdateInterface() {
        int ingameDiamonds = SmartFoxConnection.LoggedInUser.Diamonds;

        DiamondsDisplay.text = I2.Loc.LocalizationManager.GetTranslation("Ingame/current_rubies") + ingameDiamonds.ToString();

        RespawnButton.interactable = CanRespawn();
    }

    private bool CanRespawn() {
        return SmartFoxConnection.LoggedInUser.Diamonds >= SmartFoxConnection.ServerData.CostRespawn || (SmartFoxConnection.LoggedInUser.HasAbility(Constants.AbilityType.FreeRespawn));
    }

    public void DoRespawn() {
        if(CanRespawn()) {
            // Diamonds are deducted locally before the server call, and free respawns cost
            // nothing.
            if(!SmartFoxConnection.LoggedInUser.HasAbility(Constants.AbilityType.FreeRespawn)) { 
                SmartFoxConnection.LoggedInUser.Diamonds -= SmartFoxConnection.ServerData.CostRespawn;
            }

            serverConnector.Respawn();

            // When the client is not running server-side logic, the HUD also respawns locally.
            if (!SmartFoxConnection.LoggedInUser.RunningServerSideLogic) {
                playerHUD.Respawn();
            }
        }
    }
}

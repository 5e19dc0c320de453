/*
 * Shows the player's energy against the maximum. When energy is below the maximum, it also shows a
 * countdown to the next recharge and two ways to restore energy: paying diamonds or watching an
 * ad. The remaining seconds come from the server and are then counted down locally once per second
 * by a coroutine. That coroutine is stopped on disable and replaced whenever the recharge state is
 * checked again.
 */
using System;
using System.Collections;
using DarkTonic.MasterAudio;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class EnergyRechargeDialog : MonoBehaviour
{
    // Current Energy
    public Text TextCurrentEnergy;
    public Text TextRestoreEnergy;
    public Text TextTimer;
    public Text TextRestoreEnergyCost;

    public GameObject ObjectRestoreEnergy;
    public Text TextEnergyAtMax;
    public Button PayToRechargeButton;
    [SerializeField]
    private Button buttonViewAd;

    // Controllers
    public MainMenuController menuController;
    public MainMenuServerConnector serverConnector;

    /// <summary>
    /// Seconds until the next recharge as reported by the server; -1 until the first reply.
    /// </summary>
    private int secondsToRecharge = -1;
    private Coroutine waitUpdater;

    public void OnEnable()
    {
        CheckEnergyRecharge();
        TextRestoreEnergy.text = I2.Loc.LocalizationManager.GetTranslation("Energy/receive_energy_pt_1") + " 1";
        TextRestoreEnergyCost.text = SmartFoxConnection.ServerData.CostRecoverEnergy + "";
    }

    public void OnDisable()
    {
        if(waitUpdater != null)
        {
            StopCoroutine(waitUpdater);
        }
    }

    private IEnumerator updateWaitTimeRemaining()
    {
        UpdateTimer();
        // Counts down locally without asking the server again; the loop ends at zero, leaving
        // 00:00:00 on screen.
        while (secondsToRecharge > 0)
        {
            yield return new WaitForSeconds(1.0f);
            secondsToRecharge -= 1;
            UpdateTimer();
        }
    }

    private void UpdateTimer()
    {
        // Example: 3725 seconds give 1 hour, 2 minutes and 5 seconds, shown as 01:02:05.
        int hours = Mathf.FloorToInt(secondsToRecharge / 3600.0f);
        int minutes = Mathf.FloorToInt(secondsToRecharge / 60.0f) % 60;
        int seconds = secondsToRecharge % 60;
        this.TextTimer.text = String.Format("{0:D2}", hours) + ":" + String.Format("{0:D2}", minutes) + ":" + String.Format("{0:D2}", seconds);
    }

    public void OnPay()
    {
        // The balance is checked locally first; a short balance opens the not-enough dialog and
        // sends no request.
        if (SmartFoxConnection.LoggedInUser.Diamonds >= SmartFoxConnection.ServerData.CostRecoverEnergy)
        {
            MasterAudio.PlaySound("ui_restore_energy");
            serverConnector.PayToRecoverEnergy();
            this.gameObject.SetActive(false);
        }
        else
        {
            menuController.DisplayNotEnoughRubies();
        }
    }

    public void OnViewAd()
    {
        AdHandler.Instance.ViewAdCustomCallback((isFinished) =>
        {
            // Energy is only requested when the ad reports it played to the end.
            if (isFinished)
            {
                MainMenuServerConnector.Instance.ViewAdToRecoverEnergy();
            }
        });
    }

    public void CheckEnergyRecharge()
    {
        if(waitUpdater != null)
        {
            StopCoroutine(waitUpdater);
        }

        if(SmartFoxConnection.LoggedInUser.Energy < SmartFoxConnection.ServerData.MaxEnergy)
        {
            ObjectRestoreEnergy.SetActive(true);
            PayToRechargeButton.gameObject.SetActive(true);
            buttonViewAd.gameObject.SetActive(true);
            TextEnergyAtMax.gameObject.SetActive(false);
            serverConnector.GetSecondsToEnergyRecharge((ISFSObject result) =>
            {
                // If CheckEnergyRecharge ran again before this reply arrived, another countdown
                // may already be running; stopping it keeps a single coroutine driving the timer.
                if (waitUpdater != null)
                {
                    StopCoroutine(waitUpdater);
                }
                secondsToRecharge = result.GetInt("secondsLeft");
                waitUpdater = StartCoroutine(updateWaitTimeRemaining());
            });
        }
        else
        {
            ObjectRestoreEnergy.SetActive(false);
            PayToRechargeButton.gameObject.SetActive(false);
            buttonViewAd.gameObject.SetActive(false);
            TextEnergyAtMax.gameObject.SetActive(true);
        }

        TextCurrentEnergy.text = SmartFoxConnection.LoggedInUser.Energy + "/" + SmartFoxConnection.ServerData.MaxEnergy;
    }
}

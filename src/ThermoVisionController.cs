using System.Collections;
using UnityEngine;

/// <summary>
/// Thermal vision of the local player: switches the thermal camera effect on the camera in use
/// (the scope view while zooming, the gun view otherwise), switches the enemies' thermal materials
/// through OnlineGameManager and runs the battery down while on. In server games the server says
/// when it turns on and when the battery is empty (OnlineGameManager.ThermalVision).
/// </summary>
public class ThermoVisionController : MonoBehaviour
{
    private static ThermoVisionController _instance;

    public static ThermoVisionController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ThermoVisionController>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Thermal image effect on the scope (FPS) camera, used while zooming.
    /// </summary>
    public Behaviour FpsThermalEffect;

    /// <summary>
    /// Thermal image effect on the gun camera, used while not zooming.
    /// </summary>
    public Behaviour GunThermalEffect;

    /// <summary>
    /// Seconds a switch on or off takes; no new toggle is taken meanwhile.
    /// </summary>
    public float SwitchDuration = 0.3f;

    [HideInInspector] public bool isTVEnabled;
    [HideInInspector] public bool isTVInProgress;
    [HideInInspector] public bool autoOn;
    [HideInInspector] public float battery;

    private bool onFps;
    private Coroutine switching;

    void Awake()
    {
        ApplyEffects();
    }

    void Update()
    {
        if (isTVEnabled && DebugSettings.Asset.StandardGameLogicActive && battery > 0f)
        {
            battery = Mathf.Max(0f, battery - Time.deltaTime);
            PlayerHUD.Instance.DisplayThermalVisionBattery();
        }
    }

    public void TurnOn()
    {
        if (isTVEnabled)
        {
            return;
        }

        isTVEnabled = true;
        ApplyEffects();
        StartSwitching();
        OnlineGameManager.Instance.SwitchThermalVision(true);
    }

    public void TurnOff()
    {
        if (!isTVEnabled)
        {
            return;
        }

        isTVEnabled = false;
        ApplyEffects();
        StartSwitching();
        OnlineGameManager.Instance.SwitchThermalVision(false);
    }

    public void Toggle()
    {
        if (isTVEnabled)
        {
            TurnOff();
        }
        else
        {
            TurnOn();
        }
    }

    /// <summary>
    /// The player comes back unzoomed; with auto-on the vision comes back on.
    /// </summary>
    public void OnPlayerRespawn()
    {
        SwitchToGun();

        if (autoOn)
        {
            TurnOn();
        }
    }

    public void SwitchToFps()
    {
        onFps = true;
        ApplyEffects();
    }

    public void SwitchToGun()
    {
        onFps = false;
        ApplyEffects();
    }

    private void ApplyEffects()
    {
        if (GunThermalEffect)
        {
            GunThermalEffect.enabled = isTVEnabled && !onFps;
        }
        if (FpsThermalEffect)
        {
            FpsThermalEffect.enabled = isTVEnabled && onFps;
        }
    }

    private void StartSwitching()
    {
        if (switching != null)
        {
            StopCoroutine(switching);
        }
        switching = StartCoroutine(Switching());
    }

    private IEnumerator Switching()
    {
        isTVInProgress = true;
        yield return new WaitForSeconds(SwitchDuration);
        isTVInProgress = false;
    }
}

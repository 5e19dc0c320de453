using UnityEngine;

public class MuzzleFlash : MonoBehaviour
{
    public float Speed = 1.0f;

    private Light lightComp;

    // Use this for initialization
    void Start()
    {
        lightComp = GetComponent<Light>();

    }

    // Update is called once per frame
    void Update()
    {
        if (lightComp != null)
        {
            if (lightComp.intensity > 0.0f)
                lightComp.intensity -= Speed * Time.deltaTime;

            // Values under 0.05, including any overshoot below zero, snap to zero so the fade ends
            // exactly.
            if (lightComp.intensity < 0.05)
                lightComp.intensity = 0.0f;
        }
    }
}

/*
 * Spins the object about its own Y axis at RotationSpeed degrees per second.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public float RotationSpeed = 75f;

    void Update()
    {
        transform.Rotate(0, RotationSpeed * Time.deltaTime, 0);

    }

}

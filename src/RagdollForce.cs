/*
 * Gives every Rigidbody on this object and its children the same starting velocity once, at Start.
 */
using UnityEngine;

public class RagdollForce : MonoBehaviour
{
    public Vector3 startingVelocity = Vector3.zero;
    private void Start()
    {
        Rigidbody[] bodies = gameObject.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody r in bodies)
        {
            r.velocity = startingVelocity;
        }
    }
    void Update()
    {
    }
}

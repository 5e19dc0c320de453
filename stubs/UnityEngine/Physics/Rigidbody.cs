// Stand-in for the Unity engine (Rigidbody, ForceMode, Collision): a body that keeps its velocities; no physics step moves it.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1
    }

    /// <summary>
    /// Forces change the held velocities the way one physics step would (mass 1, step 0.02 s for ForceMode.Force);
    /// a kinematic body ignores them. Nothing integrates the velocities into the transform.
    /// </summary>
    public class Rigidbody : Component
    {
        const float FixedStep = 0.02f;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!isKinematic)
                velocity += mode == ForceMode.Impulse ? force : force * FixedStep;
        }

        public void AddTorque(Vector3 torque)
        {
            if (!isKinematic)
                angularVelocity += torque * FixedStep;
        }

        /// <summary>Recomputes the inertia tensor from the colliders; the body here has none to recompute.</summary>
        public void ResetInertiaTensor() { }

        /// <summary>Puts the body to sleep: it comes to rest.</summary>
        public void Sleep()
        {
            velocity = Vector3.zero;
            angularVelocity = Vector3.zero;
        }
    }

    /// <summary>What OnCollisionEnter receives. No physics step runs here, so only a test sends one.</summary>
    public class Collision
    {
    }
}

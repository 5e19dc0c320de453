// Stand-in for the Unity engine (Collider, BoxCollider, SphereCollider, CapsuleCollider, CharacterController): shapes with world bounds for Physics.Raycast.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A collider's world bounds are its shape as an axis-aligned box, scaled by transform.lossyScale and
    /// moved by transform.position; rotation is ignored.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public Bounds bounds => new Bounds(transform.position + Vector3.Scale(LocalCenter, Scale), LocalSize(Scale));

        internal virtual Vector3 LocalCenter => Vector3.zero;

        internal virtual Vector3 LocalSize(Vector3 scale) { return Vector3.zero; }

        Vector3 Scale
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector3(MathF.Abs(s.x), MathF.Abs(s.y), MathF.Abs(s.z));
            }
        }

        /// <summary>A capsule along axis (0 x, 1 y, 2 z) as a box: radius across, height (at least 2 radii) along.</summary>
        internal static Vector3 CapsuleSize(float radius, float height, int axis, Vector3 scale)
        {
            float across = 2f * radius * (axis == 0 ? MathF.Max(scale.y, scale.z) : axis == 1 ? MathF.Max(scale.x, scale.z) : MathF.Max(scale.x, scale.y));
            float along = MathF.Max(height * (axis == 0 ? scale.x : axis == 1 ? scale.y : scale.z), across);
            return new Vector3(axis == 0 ? along : across, axis == 1 ? along : across, axis == 2 ? along : across);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize(Vector3 scale) { return Vector3.Scale(size, scale); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize(Vector3 scale) { return Vector3.one * (2f * radius * MathF.Max(scale.x, MathF.Max(scale.y, scale.z))); }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>The capsule's axis: 0 x, 1 y, 2 z.</summary>
        public int direction { get; set; } = 1;

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize(Vector3 scale) { return CapsuleSize(radius, height, direction, scale); }
    }

    /// <summary>An upright capsule collider that walks; nothing moves it here, so it is never grounded.</summary>
    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        /// <summary>In Unity set by the last Move that touched ground; no Move runs here.</summary>
        public bool isGrounded => false;

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize(Vector3 scale) { return CapsuleSize(radius, height, 1, scale); }
    }
}

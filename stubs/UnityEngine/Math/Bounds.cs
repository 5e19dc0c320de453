// Stand-in for the Unity engine (UnityEngine.Bounds): an axis-aligned box given by centre and size.
using System;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        /// <summary>
        /// Slab test. True when the ray meets the box ahead of its origin; distance is how far along the
        /// (normalized) ray direction the box is entered, and 0 when the ray starts inside the box.
        /// </summary>
        public bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            Vector3 lo = min, hi = max;
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = axis == 0 ? ray.origin.x : axis == 1 ? ray.origin.y : ray.origin.z;
                float d = axis == 0 ? ray.direction.x : axis == 1 ? ray.direction.y : ray.direction.z;
                float a = axis == 0 ? lo.x : axis == 1 ? lo.y : lo.z;
                float b = axis == 0 ? hi.x : axis == 1 ? hi.y : hi.z;
                if (MathF.Abs(d) < 1E-12f)
                {
                    // Parallel to this pair of faces: it must already lie between them.
                    if (o < a || o > b)
                        return false;
                    continue;
                }
                float t1 = (a - o) / d, t2 = (b - o) / d;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tNear) tNear = t1;
                if (t2 < tFar) tFar = t2;
                if (tNear > tFar)
                    return false;
            }
            if (tFar < 0f)
                return false; // the box is behind the ray
            distance = tNear > 0f ? tNear : 0f;
            return true;
        }

        public override string ToString() { return "Center: " + center + ", Extents: " + extents; }
    }
}

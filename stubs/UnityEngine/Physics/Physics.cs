// Stand-in for the Unity engine (Physics, RaycastHit): rays tested against the colliders' world bounds.
namespace UnityEngine
{
    public struct RaycastHit
    {
        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal)
        {
            this.collider = collider;
            this.point = point;
            this.normal = normal;
        }

        public Collider collider { get; }
        public Transform transform => collider != null ? collider.transform : null;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }

    public static class Physics
    {
        const int IgnoreRaycastLayer = 2;

        /// <summary>
        /// The nearest enabled collider of an active object whose bounds (see Collider) the ray enters within
        /// maxDistance. As in Unity, objects on the "Ignore Raycast" layer (2) are skipped, triggers count, and
        /// a collider the ray starts inside is not hit.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var ray = new Ray(origin, direction);
            bool found = false;
            float nearest = maxDistance;
            foreach (var collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled || collider.gameObject.layer == IgnoreRaycastLayer)
                    continue;
                Bounds box = collider.bounds;
                if (Contains(box, origin) || !box.IntersectRay(ray, out float distance) || distance > nearest)
                    continue;
                Vector3 point = ray.GetPoint(distance);
                hitInfo = new RaycastHit(collider, point, FaceNormal(box, point));
                nearest = distance;
                found = true;
            }
            return found;
        }

        static bool Contains(Bounds box, Vector3 p)
        {
            Vector3 lo = box.min, hi = box.max;
            return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
        }

        /// <summary>The outward normal of the box face nearest to a point on its surface.</summary>
        static Vector3 FaceNormal(Bounds box, Vector3 p)
        {
            Vector3 lo = box.min, hi = box.max;
            float[] gaps = { p.x - lo.x, hi.x - p.x, p.y - lo.y, hi.y - p.y, p.z - lo.z, hi.z - p.z };
            Vector3[] normals = { new Vector3(-1f, 0f, 0f), Vector3.right, new Vector3(0f, -1f, 0f), Vector3.up, new Vector3(0f, 0f, -1f), Vector3.forward };
            int best = 0;
            for (int i = 1; i < gaps.Length; i++)
                if (System.MathF.Abs(gaps[i]) < System.MathF.Abs(gaps[best]))
                    best = i;
            return normals[best];
        }
    }
}

// Stand-in for the Unity engine (UnityEngine.Ray): an origin and a normalized direction.
namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        /// <summary>The direction is normalized, as in Unity.</summary>
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

        public Vector3 GetPoint(float distance) { return origin + direction * distance; }

        public override string ToString() { return "Origin: " + origin + ", Dir: " + direction; }
    }
}

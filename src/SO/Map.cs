/*
 * Map asset holding its InternalName, the Database key, plus positions, scale and line length and
 * rotation.
 */
using UnityEngine;

namespace SO
{
    [CreateAssetMenu(menuName = "Scriptable Objects/Map")]
    public class Map : ScriptableObject
    {
        public string InternalName;
        public Vector2 InfoWindowPosition;
        public Vector2 MarkerPosition;
        public Vector2 LinePosition;
        public float LineLength;
        public float LineRotation;
        public float MarkerScale = 1f;
    }
}

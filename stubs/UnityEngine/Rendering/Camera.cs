// Stand-in for the Unity engine (UnityEngine.Camera): holds its settings; nothing is drawn.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        /// <summary>The first enabled camera tagged "MainCamera" in the scene, or null, as in Unity.</summary>
        public static Camera main
        {
            get
            {
                foreach (var camera in FindObjectsOfType<Camera>())
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                        return camera;
                return null;
            }
        }

        /// <summary>
        /// Whether a world point lies inside this camera's view: a pinhole looking along its forward axis,
        /// vertical angle fieldOfView, the width given by Screen.width / Screen.height, beyond the near plane.
        /// </summary>
        internal bool Sees(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (point - transform.position);
            if (local.z <= NearClipPlane)
                return false;
            float halfHeight = local.z * MathF.Tan(fieldOfView * 0.5f * MathF.PI / 180f);
            float halfWidth = halfHeight * Screen.width / Screen.height;
            return MathF.Abs(local.y) <= halfHeight && MathF.Abs(local.x) <= halfWidth;
        }

        const float NearClipPlane = 0.3f;
    }
}

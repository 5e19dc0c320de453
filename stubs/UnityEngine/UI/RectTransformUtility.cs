// Stand-in for the Unity engine (UnityEngine.RectTransformUtility): screen points to a rect's local space.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>
        /// The point of the rect's plane under a screen point, in the rect's local space. The screen is
        /// taken as a screen-space overlay canvas (world units are pixels), so the camera is not used.
        /// False when the rect's plane is edge-on to the screen.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 normal = rect.rotation * Vector3.forward;
            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
            float facing = Vector3.Dot(Vector3.forward, normal);
            if (System.Math.Abs(facing) < 1e-6f)
                return false;
            float distance = Vector3.Dot(rect.position - origin, normal) / facing;
            Vector3 hit = origin + Vector3.forward * distance;
            Vector3 local = rect.InverseTransformPoint(hit);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}

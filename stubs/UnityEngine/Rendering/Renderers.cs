// Stand-in for the Unity engine (Renderer, MeshRenderer, SkinnedMeshRenderer, TrailRenderer, MeshFilter): hold their mesh and material.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material assigned;
        // The renderer whose own copy `assigned` is, by instance id, so a cloned renderer makes its own copy too.
        int ownerId;

        public bool enabled { get; set; } = true;

        /// <summary>
        /// As in Unity, reading gives this renderer its own copy of the material it was given ("name (Instance)"),
        /// so changes do not reach other renderers sharing that material. A renderer given none gets a blank one.
        /// Setting a material makes that very material this renderer's own; a clone of the renderer makes its own copy.
        /// </summary>
        public Material material
        {
            get
            {
                if (ownerId != GetInstanceID() || assigned == null)
                {
                    assigned = assigned != null ? new Material(assigned) : new Material { name = "Default-Material (Instance)" };
                    ownerId = GetInstanceID();
                }
                return assigned;
            }
            set { assigned = value; ownerId = GetInstanceID(); }
        }

        /// <summary>True while enabled and active and an enabled camera in the scene has its position in view.</summary>
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy)
                    return false;
                foreach (var camera in FindObjectsOfType<Camera>())
                    if (camera.enabled && camera.Sees(transform.position))
                        return true;
                return false;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> blendShapeWeights = new Dictionary<int, float>();

        public Mesh sharedMesh { get; set; }

        public void SetBlendShapeWeight(int index, float value) { blendShapeWeights[index] = value; }
    }

    public class TrailRenderer : Renderer
    {
        /// <summary>Removes the trail's points; no points are kept here, so there is nothing to remove.</summary>
        public void Clear() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}

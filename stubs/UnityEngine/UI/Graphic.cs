// Stand-in for the Unity engine (UnityEngine.UI): Graphic, the base of Image and Text, and the canvas's GraphicRaycaster.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A UI element that draws: keeps its colour; its transform is a RectTransform.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>Fills the mesh of the element. Nothing is drawn here, so the engine stand-in never rebuilds meshes.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) { }
    }

    public abstract class MaskableGraphic : Graphic { }

    /// <summary>The vertices a graphic fills in OnPopulateMesh (holds nothing: no meshes are built).</summary>
    public class VertexHelper { }

    /// <summary>The canvas component that finds the graphics under a pointer.</summary>
    public class GraphicRaycaster : UIBehaviour
    {
        /// <summary>The camera of the canvas: none, because the stand-in's canvases are screen-space overlay ones.</summary>
        public virtual Camera eventCamera { get { return null; } }
    }
}

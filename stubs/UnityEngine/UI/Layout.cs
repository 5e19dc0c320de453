// Stand-in for the Unity engine (UnityEngine.UI): layout groups and LayoutRebuilder (no layout is computed here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Arranges its children; the stand-in computes no layout.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour { }

    public class HorizontalLayoutGroup : LayoutGroup { }

    public static class LayoutRebuilder
    {
        /// <summary>Rebuilds the layout under the rect at once; with no layout computed here, nothing changes.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

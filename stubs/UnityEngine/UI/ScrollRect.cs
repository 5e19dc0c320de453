// Stand-in for the Unity engine (UnityEngine.UI.ScrollRect): a scroll view that holds its content and its scroll position.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A scroll view. content is the RectTransform the items go under (set as the scene does).
    /// With no layout here the positions are kept as numbers in 0..1 (0 = bottom/left, 1 = top/right).
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        private float m_Horizontal;
        private float m_Vertical = 1f;

        public RectTransform content { get; set; }

        public float horizontalNormalizedPosition
        {
            get { return m_Horizontal; }
            set { m_Horizontal = Mathf.Clamp01(value); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_Vertical; }
            set { m_Vertical = Mathf.Clamp01(value); }
        }
    }
}

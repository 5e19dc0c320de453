// Stand-in for the Unity engine (UnityEngine.UI.Image): holds its sprite, colour and fill amount.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public bool preserveAspect { get; set; }

        /// <summary>How much of the image shows, kept in 0..1.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>Sizes the rect to the sprite's pixels. The stand-in's sprites carry no pixel size, so the rect keeps its size.</summary>
        public void SetNativeSize() { }
    }
}

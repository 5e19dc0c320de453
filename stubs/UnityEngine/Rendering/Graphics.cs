// Stand-in for the Unity engine (Light, Graphics, QualitySettings): values are kept, nothing is drawn.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public static class Graphics
    {
        /// <summary>Copies source into dest through a material pass; there are no pixels here, so it does nothing.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
    }

    public static class QualitySettings
    {
        static int level;

        static QualitySettings() { Engine.Resetting += () => { level = 0; vSyncCount = 1; }; }

        public static int vSyncCount { get; set; } = 1;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            level = index;
            Debug.Log("QualitySettings: level " + index);
        }

        public static int GetQualityLevel() { return level; }
    }
}

// Stand-in for Unity's CanvasRenderer (namespace UnityEngine, as in Unity): holds the alpha a UI graphic is drawn with.
namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
        float alpha = 1f;
        public void SetAlpha(float a) { alpha = a; }
        public float GetAlpha() { return alpha; }
        public bool cull;
    }
}

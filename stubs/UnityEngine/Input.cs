// Stand-in for Unity's Input: no device; the pointer's position is what a test or a run sets.
namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition;
    }
}

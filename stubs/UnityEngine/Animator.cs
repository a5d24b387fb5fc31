// Stand-in for Unity's Animator: no animation is played; a trigger moves the animator to the state (and clip) of
// that name, which GetCurrentAnimatorStateInfo / GetCurrentAnimatorClipInfo report.
namespace UnityEngine
{
    public class AnimationClip : Object { }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public bool IsName(string name) { return this.name == name; }
    }

    public class Animator : Behaviour
    {
        string state = "";

        public void SetTrigger(string name) { state = name; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { name = state }; }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (state == "") return new AnimatorClipInfo[0];
            return new[] { new AnimatorClipInfo { clip = new AnimationClip { name = state }, weight = 1f } };
        }
    }

    public class CanvasRenderer : Component
    {
        float alpha = 1f;
    }
}

using UnityEngine;

namespace VKSdk
{
    // One sound or music playing: gone when its clip ends, or when it is removed if it loops.
    public class VKAudioItem : MonoBehaviour
    {
        public AudioClip clip;
        public bool loop;

        public void Play(AudioClip clip, bool loop)
        {
            this.clip = clip;
            this.loop = loop;
            if (!loop)
            {
                Invoke("RemoveAudio", clip.length);
            }
        }

        public void RemoveAudio()
        {
            Destroy(gameObject);
        }
    }
}

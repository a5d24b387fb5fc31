using System;
using UnityEngine;

namespace VKSdk
{
    // Plays the game's sounds (Resources/Sounds) and its one music at a time (Resources/Musics), keeping the
    // music played before the current one so that a screen can go back to it.
    public class VKAudioController : VKSingleton<VKAudioController>
    {
        public string pathSound = "Sounds/";
        public string pathMusic = "Musics/";
        public bool soundOn = true;
        public bool musicOn = true;

        private VKAudioItem musicItem;
        private string musicCurrent;
        private string musicLast;

        public VKAudioItem PlaySound(AUDIO audio)
        {
            return PlaySound(audio.ToString());
        }

        public VKAudioItem PlaySound(string soundName, bool loop = false)
        {
            AudioClip clip = soundOn ? Resources.Load<AudioClip>(pathSound + soundName) : null;
            return clip == null ? null : CreateItem(clip, loop);
        }

        public void PlayMusic(string musicName)
        {
            if (musicName == musicCurrent && musicItem != null)
            {
                return;
            }
            musicLast = musicCurrent;
            musicCurrent = musicName;
            StartMusic();
        }

        public void PlayMusicLast()
        {
            PlayMusic(musicLast);
        }

        public void StartMusic()
        {
            StopMusic();
            if (musicOn && !string.IsNullOrEmpty(musicCurrent))
            {
                AudioClip clip = Resources.Load<AudioClip>(pathMusic + musicCurrent);
                musicItem = clip == null ? null : CreateItem(clip, true);
            }
        }

        public void StopMusic(Action onStopped = null)
        {
            if (musicItem != null)
            {
                musicItem.RemoveAudio();
                musicItem = null;
            }
            onStopped?.Invoke();
        }

        private VKAudioItem CreateItem(AudioClip clip, bool loop)
        {
            VKAudioItem item = new GameObject(clip.name).AddComponent<VKAudioItem>();
            item.transform.SetParent(transform, false);
            item.Play(clip, loop);
            return item;
        }
    }
}

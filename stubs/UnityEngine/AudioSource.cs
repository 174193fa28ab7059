// Stand-in for the engine: audio source; holds what is set and what was played, makes no sound.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;

        // With no audio device nothing ever finishes: a played clip counts as playing until Stop.
        public bool isPlaying { get; private set; }

        // For the host: the clip and volume scale of the last PlayOneShot.
        internal AudioClip lastOneShotClip;
        internal float lastOneShotVolumeScale;

        // For the host: raised for every Play (with clip) and PlayOneShot (with its clip).
        internal static event Action<AudioSource, AudioClip> Played;

        public void Play()
        {
            isPlaying = true;
            Played?.Invoke(this, clip);
        }

        public void Stop()
        {
            isPlaying = false;
        }

        // A one-shot plays alongside the source's clip and leaves clip and isPlaying as they are.
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            lastOneShotClip = clip;
            lastOneShotVolumeScale = volumeScale;
            Played?.Invoke(this, clip);
        }
    }
}

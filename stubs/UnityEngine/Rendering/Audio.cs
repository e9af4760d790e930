// Stand-in for the Unity engine's audio (UnityEngine): AudioClip, AudioSource and AudioListener. Nothing is heard: a source
// plays for its clip's length (samples over frequency, in real time, scaled by pitch) and keeps its settings.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        AudioClip() { }

        /// <summary>A clip of lengthSamples silent samples (a blank placeholder clip).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0 || channels <= 0 || frequency <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend;
        public bool loop, mute, playOnAwake = true;
        [NonSerialized] float playedAt = -1f, pausedAt = -1f, oneShotUntil = -1f;

        static float Now => Time.unscaledTime;
        float Duration(AudioClip c) => Mathf.Abs(pitch) > 1e-6f ? c.length / Mathf.Abs(pitch) : float.PositiveInfinity;

        public bool isPlaying
        {
            get
            {
                if (!isActiveAndEnabled) return false;
                bool main = playedAt >= 0 && pausedAt < 0 && clip != null && (loop || Now - playedAt < Duration(clip));
                return main || Now < oneShotUntil;
            }
        }

        public void Play() { if (clip != null) { playedAt = Now; pausedAt = -1f; } }
        public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1f);
        /// <summary>
        /// volumeScale is ignored in this stub, unlike Unity, which scales the one-shot's loudness
        /// by it; here a one-shot only keeps isPlaying true until the clip would end.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) oneShotUntil = Mathf.Max(oneShotUntil, Now + Duration(c)); }
        public void Stop() { playedAt = -1f; pausedAt = -1f; oneShotUntil = -1f; }
        public void Pause() { if (playedAt >= 0 && pausedAt < 0) pausedAt = Now; }
        public void UnPause() { if (pausedAt >= 0) { playedAt += Now - pausedAt; pausedAt = -1f; } }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

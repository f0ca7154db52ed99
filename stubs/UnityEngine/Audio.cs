// Stands in for Unity's audio (AudioClip, AudioSource, AudioListener): nothing is heard; a source plays for its clip's length in simulated time.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        // A placeholder clip holds no samples.
        public float length { get { return Animation.NominalClipLength; } }
    }

    public class AudioListener : Behaviour { public static float volume = 1f; }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        private bool playing;
        private float playEnd;
        private readonly List<float> oneShotEnds = new List<float>();

        // Audio ignores timeScale, so it runs on realtimeSinceStartup (itself simulated).
        private static float Now { get { return Time.realtimeSinceStartup; } }
        private float Duration(AudioClip c) { return c != null ? c.length / Mathf.Max(Mathf.Abs(pitch), 0.01f) : 0f; }

        public void Play()
        {
            playing = clip != null;
            playEnd = Now + Duration(clip);
        }

        public void PlayOneShot(AudioClip oneShot) { PlayOneShot(oneShot, 1f); }

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot != null)
                oneShotEnds.Add(Now + Duration(oneShot));
        }

        public void Stop()
        {
            playing = false;
            oneShotEnds.Clear();
        }

        public bool isPlaying
        {
            get
            {
                if (playing && !loop && Now >= playEnd)
                    playing = false;
                oneShotEnds.RemoveAll(end => Now >= end);
                return playing || oneShotEnds.Count > 0;
            }
        }
    }
}

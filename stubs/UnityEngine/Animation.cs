// Stands in for Unity's Animation, Animator, ParticleSystem and ParticleEmitter: they keep their state and play for a length of simulated time; nothing moves on screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        // The art is missing, so every clip lasts this long.
        public const float NominalClipLength = 1f;

        private string playing;
        private float end;
        private readonly List<string> queued = new List<string>();

        // Moves on to queued clips whose turn has come by the current time.
        private void Advance()
        {
            while (playing != null && Time.time >= end)
            {
                if (queued.Count == 0)
                {
                    playing = null;
                    break;
                }
                playing = queued[0];
                queued.RemoveAt(0);
                end += NominalClipLength;
            }
        }

        public bool Play(string animation)
        {
            queued.Clear();
            playing = animation;
            end = Time.time + NominalClipLength;
            return true;
        }

        public void PlayQueued(string animation)
        {
            Advance();
            if (playing == null)
                Play(animation);
            else
                queued.Add(animation);
        }

        public void Stop()
        {
            queued.Clear();
            playing = null;
        }
    }

    public class Animator : Behaviour
    {
        // A list, not a dictionary, so that Instantiate gives a copy its own values.
        private readonly List<KeyValuePair<int, object>> parameters = new List<KeyValuePair<int, object>>();

        // A CRC-32 of the name, as Unity's hashes are.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        private T Get<T>(int id)
        {
            foreach (KeyValuePair<int, object> p in parameters)
            {
                if (p.Key == id && p.Value is T)
                    return (T)p.Value;
            }
            return default(T);
        }

        private void Put(string name, object value)
        {
            int id = StringToHash(name);
            parameters.RemoveAll(p => p.Key == id);
            parameters.Add(new KeyValuePair<int, object>(id, value));
        }

        public void SetBool(string name, bool value) { Put(name, value); }
        public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
    }

    public class ParticleSystem : Component
    {
        public bool loop = true;
        public bool playOnAwake = true;
        public float duration = 5f;
        public Color startColor = Color.white;
        private bool started;
        private bool stopped;
        private float startTime = Time.time;

        public void Play()
        {
            started = true;
            stopped = false;
            startTime = Time.time;
        }

        public void Stop() { stopped = true; }

        // A system set to play on awake plays from when it was made.
        public bool isPlaying
        {
            get
            {
                if (!started && playOnAwake && !stopped)
                    started = true;
                return started && !stopped && (loop || Time.time < startTime + duration);
            }
        }
    }

    public class ParticleEmitter : Component
    {
        public bool emit = true;
        public bool enabled = true;
    }
}

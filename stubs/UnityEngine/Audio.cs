// Stand-in for Unity's audio: clips have a length, sources play for that long; nothing is heard.
// Every sound started is recorded in AudioSource.played for the host.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        /// <summary>Seconds; the host sets it as the asset would (1 s when not set).</summary>
        public float length { get; set; } = 1f;
        public int samples => (int)(length * frequency);
        public int frequency { get; set; } = 44100;
        public AudioClip() { }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }


    public partial class AudioSource : Behaviour
    {
        /// <summary>Stand-in only: every clip started (Play, PlayOneShot), oldest first.</summary>
        public static readonly List<(AudioSource source, AudioClip clip)> played = new List<(AudioSource, AudioClip)>();
        public AudioClip clip;
        public bool loop, mute, playOnAwake = true;
        public float volume = 1f, pitch = 1f;
        public float time { get; set; }
        float delay = -1, oneShotLeft;
        bool playing;
        public bool isPlaying => (playing && delay <= 0) || oneShotLeft > 0;

        public void Play() { if (clip == null) return; playing = true; time = 0; delay = 0; played.Add((this, clip)); }
        public void Play(ulong delaySamples) => PlayDelayed(delaySamples / 44100f);
        public void PlayDelayed(float seconds) { if (clip == null) return; playing = true; time = 0; delay = seconds; if (seconds <= 0) played.Add((this, clip)); }
        public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1f);
        public void PlayOneShot(AudioClip c, float volumeScale)
        {
            if (c == null) return;
            oneShotLeft = System.Math.Max(oneShotLeft, c.length);
            played.Add((this, c));
        }
        public void Stop() { playing = false; oneShotLeft = 0; time = 0; delay = -1; }
        public void Pause() { playing = false; }

        void Advance(float dt)
        {
            if (oneShotLeft > 0) oneShotLeft -= dt;
            if (!playing) return;
            if (delay > 0) { delay -= dt; if (delay <= 0) { played.Add((this, clip)); time = -delay; } return; }
            time += dt * pitch;
            if (clip != null && time >= clip.length) { if (loop) time %= clip.length; else { playing = false; time = 0; } }
        }
        internal static void AdvanceAll(float dt)
        {
            foreach (var a in Engine.Active<AudioSource>()) a.Advance(dt);
        }
    }
}

// Stand-in for Unity's Animator (parameters and a current state per layer set by Play/CrossFade, whose
// normalizedTime advances with time; no controller assets), the legacy Animation and AnimationCurve.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public int shortNameHash => Animator.StringToHash(stateName ?? "");
        /// <summary>
        /// Always false in this stub, whereas Unity reports whether the state's clip loops.
        /// </summary>
        public bool loop => false;
        public bool IsName(string name) => stateName != null && (stateName == name || name.EndsWith("." + stateName));
    }

    public partial class RuntimeAnimatorController : Object { }

    public partial class Animator : Behaviour
    {
        /// <summary>Stand-in only: the length in seconds of a state's clip (1 s when not set).</summary>
        public readonly Dictionary<string, float> stateLengths = new Dictionary<string, float>();
        /// <summary>
        /// Stand-in only: the controller's exit transitions, set by the host as the controller asset
        /// would hold them: when a state has played through once, the animator goes on to the named
        /// state (e.g. a one-shot reaction back to its idle state).
        /// </summary>
        public readonly Dictionary<string, string> exitTransitions = new Dictionary<string, string>();
        /// <summary>Stand-in only: every state entered, oldest first.</summary>
        public readonly List<string> history = new List<string>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly Dictionary<int, (string name, float time)> layers = new Dictionary<int, (string, float)>();
        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>
        /// A plain polynomial hash, so its numbers need not match the ones Unity's
        /// Animator.StringToHash gives for the same names.
        /// </summary>
        public static int StringToHash(string name) { unchecked { int h = 23; foreach (var c in name) h = h * 31 + c; return h; } }
        float Length(string s) => s != null && stateLengths.TryGetValue(s, out var l) ? l : 1f;

        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            int l = layer < 0 ? 0 : layer;
            layers[l] = (stateName, float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime);
            history.Add(stateName);
        }
        /// <summary>
        /// The duration is ignored and the state switches at once, so there is never a next state
        /// and IsInTransition is always false, unlike Unity, which blends over that time.
        /// </summary>
        public void CrossFade(string stateName, float duration) => Play(stateName, -1, 0f);
        public void CrossFade(string stateName, float duration, int layer) => Play(stateName, layer, 0f);
        public void CrossFade(string stateName, float duration, int layer, float normalizedTime) => Play(stateName, layer, normalizedTime);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            layers.TryGetValue(layer, out var s);
            return new AnimatorStateInfo { stateName = s.name, normalizedTime = s.time, length = Length(s.name), speed = speed };
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) => new AnimatorStateInfo { length = 0 };
        public bool IsInTransition(int layer) => false;

        public void SetTrigger(string n) => parameters[n] = true;
        public void SetInteger(string n, int v) => parameters[n] = v;
        public int GetInteger(string n) => parameters.TryGetValue(n, out var v) && v is int i ? i : 0;
        public void SetFloat(string n, float v) => parameters[n] = v;
        public float GetFloat(string n) => parameters.TryGetValue(n, out var v) && v is float f ? f : 0f;
        public void Update(float dt) => Advance(dt);

        void Advance(float dt)
        {
            foreach (var k in layers.Keys.ToList())
            {
                var s = layers[k];
                if (s.name == null) continue;
                float t = s.time + dt * speed / Length(s.name);
                if (t >= 1f && exitTransitions.TryGetValue(s.name, out var next)) { Play(next, k, 0f); continue; }
                layers[k] = (s.name, t);
            }
        }
        internal static void AdvanceAll(float dt)
        {
            foreach (var a in Engine.Active<Animator>().Where(a => a.enabled)) a.Advance(dt);
        }
    }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public partial class AnimationClip : Object { public float length = 1f; public WrapMode wrapMode; }
    public partial class Animation : Behaviour
    {
        public AnimationClip clip;
        public WrapMode wrapMode;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop; Unity clears it when a non-looping clip ends.
        /// </summary>
        public bool Play() { isPlaying = true; return true; }
        public bool Play(string name) { isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
        public void Stop(string name) { isPlaying = false; }
    }

}

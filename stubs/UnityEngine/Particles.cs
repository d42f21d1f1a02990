// Stand-in for Unity's ParticleSystem (the old 5.x members the game uses): emission by rate and Emit,
// particles moving along the system's forward at their start speed for their lifetime, and hits on
// colliders delivered as OnParticleCollision with GetCollisionEvents. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial struct ParticleCollisionEvent
    {
        public Component colliderComponent { get; internal set; }
        public Vector3 intersection { get; internal set; }
        public Vector3 velocity { get; internal set; }
        /// <summary>
        /// The normal is the reverse of the particle's travel direction, not the collider's surface
        /// normal that Unity reports.
        /// </summary>
        public Vector3 normal => -velocity.normalized;
    }

    public partial class ParticleSystemRenderer : Renderer { }

    public partial class ParticleSystem : Component
    {
        public partial struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public float lifetime { get => remainingLifetime; set => remainingLifetime = value; }
            public float startSize { get; set; }
        }
        public partial struct EmissionModule
        {
            internal ParticleSystem ps;
            public bool enabled { get => ps.enableEmission; set => ps.enableEmission = value; }
        }

        readonly List<Particle> particles = new List<Particle>();
        readonly Dictionary<GameObject, List<ParticleCollisionEvent>> collisions = new Dictionary<GameObject, List<ParticleCollisionEvent>>();
        /// <summary>
        /// Every system starts out playing whatever playOnAwake holds; Unity only starts a system
        /// by itself when playOnAwake is set.
        /// </summary>
        bool playing = true;
        float toEmit;
        public bool playOnAwake = true;
        public bool enableEmission { get; set; } = true;
        public float emissionRate { get; set; } = 10f;
        public bool loop { get; set; } = true;
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public float duration { get; set; } = 5f;
        /// <summary>Stand-in only: whether particles hit colliders (the asset's collision module).</summary>
        public bool collides = true;
        /// <summary>Stand-in only: false when the collision module is in 3D mode, so only 3D colliders are hit.</summary>
        public bool collides2D = true;
        public EmissionModule emission => new EmissionModule { ps = this };
        public int particleCount => particles.Count;
        public bool isPlaying => playing;
        public float time { get; private set; }

        public void Play() { playing = true; }
        public void Play(bool withChildren) { Play(); if (withChildren) foreach (var c in GetComponentsInChildren<ParticleSystem>()) c.playing = true; }
        public void Stop() { playing = false; }
        public void Stop(bool withChildren) { Stop(); if (withChildren) foreach (var c in GetComponentsInChildren<ParticleSystem>()) c.playing = false; }
        /// <summary>
        /// Pause does the same as Stop: it only halts emission, so live particles keep moving and
        /// ageing. Unity freezes them in place.
        /// </summary>
        public void Pause() { playing = false; }
        public void Clear() { particles.Clear(); }
        /// <summary>
        /// withChildren is ignored, so only this system's particles are cleared; Unity also clears
        /// child systems when it is true.
        /// </summary>
        public void Clear(bool withChildren) { Clear(); }
        public void Emit(int count)
        {
            // Each particle starts exactly at the transform's position, heading along its forward.
            // Unity's default cone shape spreads start directions instead.
            for (int i = 0; i < count; i++)
                particles.Add(new Particle { position = transform.position, velocity = transform.forward * startSpeed, remainingLifetime = startLifetime, startLifetime = startLifetime, startSize = startSize });
        }
        public int GetParticles(Particle[] buffer)
        {
            int n = Math.Min(buffer.Length, particles.Count);
            for (int i = 0; i < n; i++) buffer[i] = particles[i];
            return n;
        }
        public void SetParticles(Particle[] buffer, int size)
        {
            particles.Clear();
            for (int i = 0; i < size && i < buffer.Length; i++) if (buffer[i].remainingLifetime > 0) particles.Add(buffer[i]);
        }
        public int GetSafeCollisionEventSize() => collisions.Values.Select(l => l.Count).DefaultIfEmpty(0).Max();
        public int GetCollisionEvents(GameObject go, ParticleCollisionEvent[] events)
        {
            if (!collisions.TryGetValue(go, out var l)) return 0;
            int n = Math.Min(events.Length, l.Count);
            for (int i = 0; i < n; i++) events[i] = l[i];
            return n;
        }
        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> events)
        {
            events.Clear();
            if (collisions.TryGetValue(go, out var l)) events.AddRange(l);
            return events.Count;
        }

        void Advance(float dt)
        {
            time += dt;
            if (playing && enableEmission)
            {
                toEmit += emissionRate * dt;
                int n = (int)toEmit; toEmit -= n;
                Emit(n);
            }
            if (!loop && time >= duration) playing = false;
            collisions.Clear();
            solids = null;
            var hitObjects = new List<GameObject>();
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                var p = particles[i];
                var from = p.position;
                p.position += p.velocity * dt;
                p.remainingLifetime -= dt;
                if (collides && Hit(from, p.position, out var col, out var at))
                {
                    var go = col.gameObject;
                    if (!collisions.TryGetValue(go, out var l)) { collisions[go] = l = new List<ParticleCollisionEvent>(); hitObjects.Add(go); }
                    l.Add(new ParticleCollisionEvent { colliderComponent = col, intersection = at, velocity = p.velocity });
                    // A hit ends the particle. With Unity's default collision settings particles
                    // bounce off and lose no lifetime.
                    p.remainingLifetime = 0;
                }
                if (p.remainingLifetime <= 0) particles.RemoveAt(i); else particles[i] = p;
            }
            foreach (var go in hitObjects)
            {
                Engine.SendToObject(gameObject, "OnParticleCollision", go);
                if (!go.destroyed) Engine.SendToObject(go, "OnParticleCollision", gameObject);
            }
        }
        bool Hit(Vector3 from, Vector3 to, out Component col, out Vector3 at)
        {
            col = null; at = to;
            var d = to - from; float len = d.magnitude;
            if (collides2D) foreach (var c in Physics2D.Colliders()) if (!Own(c) && c.ContainsPoint(to)) { col = c; return true; }
            if (len < 1e-6f) return false;
            // The 3D colliders and their bounds are gathered once per step, not once per particle.
            solids ??= Engine.Active<Collider>().Where(c => c.enabled && !Own(c)).Select(c => (c, c.bounds)).ToList();
            float nearest = float.PositiveInfinity;
            foreach (var (c, b) in solids)
                if (Physics.Slab(from, d / len, b, out float t) && t <= len && t < nearest) { nearest = t; col = c; at = from + d / len * t; }
            return col != null;
        }
        List<(Collider, Bounds)> solids;
        bool Own(Component c) => c.transform.IsChildOf(transform) || transform.IsChildOf(c.transform);
        internal static void AdvanceAll(float dt)
        {
            foreach (var ps in Engine.Active<ParticleSystem>()) ps.Advance(dt);
        }
    }
}

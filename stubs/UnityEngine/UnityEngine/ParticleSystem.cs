// Stand-in for the Unity engine: ParticleSystem with its main and emission modules, ParticleCollisionEvent and
// ParticlePhysicsExtensions. The system keeps its play state, its settings and a count of emitted particles; it
// simulates and draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public sealed class ParticleSystem : Component
    {
        private bool m_Playing;
        private bool m_Paused;
        private float m_StopTime = float.NegativeInfinity;
        /// <summary>
        /// Nothing in this class raises m_ParticleCount, so no particles are ever emitted, and
        /// IsAlive holds only while the system is playing or paused, unlike Unity, where it also
        /// holds while emitted particles live on.
        /// </summary>
        private int m_ParticleCount;

        /// <summary>
        /// These settings are only stored for the modules to read and write; none of them drives
        /// emission or timing here.
        /// </summary>
        internal bool m_Loop = true;
        internal bool m_PlayOnAwake = true;
        internal float m_Duration = 5f;
        internal float m_SimulationSpeed = 1f;
        internal bool m_UseUnscaledTime;
        internal MinMaxCurve m_StartDelay = new MinMaxCurve(0f);
        internal MinMaxCurve m_StartLifetime = new MinMaxCurve(5f);
        internal MinMaxCurve m_StartSpeed = new MinMaxCurve(5f);
        internal MinMaxCurve m_StartSize = new MinMaxCurve(1f);
        internal MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        internal int m_MaxParticles = 1000;
        internal bool m_EmissionEnabled = true;
        internal MinMaxCurve m_RateOverTime = new MinMaxCurve(10f);
        internal MinMaxCurve m_RateOverDistance = new MinMaxCurve(0f);

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public bool isPlaying => m_Playing && !m_Paused;
        public bool isPaused => m_Paused;
        public bool isStopped => !m_Playing && !m_Paused && !IsAlive(false);
        /// <summary>
        /// In this class only Play and Simulate change time, and it does not advance while playing,
        /// unlike Unity, which advances it each frame.
        /// </summary>
        public float time { get; set; }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren)
            {
                return new[] { this };
            }
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (!ps.m_Playing)
                {
                    ps.time = 0f;
                }
                ps.m_Playing = true;
                ps.m_Paused = false;
            }
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.m_Playing)
                {
                    ps.m_StopTime = Time.time;
                }
                ps.m_Playing = false;
                ps.m_Paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    ps.m_ParticleCount = 0;
                }
            }
        }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_ParticleCount = 0;
            }
        }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.time = restart ? t : ps.time + t;
                if (ps.m_Loop && ps.m_Duration > 0f)
                {
                    ps.time %= ps.m_Duration;
                }
                ps.m_Playing = true;
                ps.m_Paused = true;
            }
        }

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.m_Playing || ps.m_Paused)
                {
                    return true;
                }
                if (ps.m_ParticleCount > 0 && Time.time - ps.m_StopTime < ps.m_StartLifetime.constantMax)
                {
                    return true;
                }
            }
            return false;
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                constantMin = constant;
                constantMax = constant;
                curveMultiplier = 1f;
            }

            public MinMaxCurve(float min, float max)
            {
                constantMin = min;
                constantMax = max;
                curveMultiplier = 1f;
            }

            public float constant
            {
                get { return constantMax; }
                set
                {
                    constantMin = value;
                    constantMax = value;
                }
            }

            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                colorMin = color;
                colorMax = color;
            }

            public Color color
            {
                get { return colorMax; }
                set
                {
                    colorMin = value;
                    colorMax = value;
                }
            }

            public Color colorMin { get; set; }
            public Color colorMax { get; set; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float duration
            {
                get { return m_System.m_Duration; }
                set { m_System.m_Duration = value; }
            }

            public bool loop
            {
                get { return m_System.m_Loop; }
                set { m_System.m_Loop = value; }
            }

            public bool playOnAwake
            {
                get { return m_System.m_PlayOnAwake; }
                set { m_System.m_PlayOnAwake = value; }
            }

            public float simulationSpeed
            {
                get { return m_System.m_SimulationSpeed; }
                set { m_System.m_SimulationSpeed = value; }
            }

            public bool useUnscaledTime
            {
                get { return m_System.m_UseUnscaledTime; }
                set { m_System.m_UseUnscaledTime = value; }
            }

            public MinMaxCurve startDelay
            {
                get { return m_System.m_StartDelay; }
                set { m_System.m_StartDelay = value; }
            }

            public float startDelayMultiplier
            {
                get { return m_System.m_StartDelay.constantMax; }
                set { m_System.m_StartDelay = new MinMaxCurve(m_System.m_StartDelay.constantMin, value); }
            }

            public MinMaxCurve startLifetime
            {
                get { return m_System.m_StartLifetime; }
                set { m_System.m_StartLifetime = value; }
            }

            public MinMaxCurve startSpeed
            {
                get { return m_System.m_StartSpeed; }
                set { m_System.m_StartSpeed = value; }
            }

            public MinMaxCurve startSize
            {
                get { return m_System.m_StartSize; }
                set { m_System.m_StartSize = value; }
            }

            public MinMaxGradient startColor
            {
                get { return m_System.m_StartColor; }
                set { m_System.m_StartColor = value; }
            }

            public int maxParticles
            {
                get { return m_System.m_MaxParticles; }
                set { m_System.m_MaxParticles = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get { return m_System.m_EmissionEnabled; }
                set { m_System.m_EmissionEnabled = value; }
            }

            public MinMaxCurve rateOverTime
            {
                get { return m_System.m_RateOverTime; }
                set { m_System.m_RateOverTime = value; }
            }

            public float rateOverTimeMultiplier
            {
                get { return m_System.m_RateOverTime.constantMax; }
                set { m_System.m_RateOverTime = new MinMaxCurve(value); }
            }

            public MinMaxCurve rateOverDistance
            {
                get { return m_System.m_RateOverDistance; }
                set { m_System.m_RateOverDistance = value; }
            }
        }
    }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 velocity { get; internal set; }
        public Component colliderComponent { get; internal set; }
    }

    public static class ParticlePhysicsExtensions
    {
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            // Always clears the list and returns 0, since no collisions are simulated; Unity fills
            // it with the system's collision events against that GameObject.
            collisionEvents.Clear();
            return 0;
        }
    }
}

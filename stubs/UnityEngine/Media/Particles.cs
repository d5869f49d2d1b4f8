// Stand-in for the Unity engine (headless): ParticleSystem and its modules as state holders; no particle is made.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
        }

        // Modules are views on their system, as in Unity: setting a property on a copy changes the system.
        public struct ShapeModule
        {
            readonly ParticleSystem m_System;
            internal ShapeModule(ParticleSystem system) { m_System = system; }
            public float radius { get { return m_System.m_Radius; } set { m_System.m_Radius = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem system) { m_System = system; }
            public MinMaxCurve rate { get { return new MinMaxCurve(m_System.emissionRate); } set { m_System.emissionRate = value.constant; } }
        }

        float m_Radius = 1f;
        bool m_Playing;

        public ShapeModule shape => new ShapeModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public float emissionRate { get; set; } = 10f;
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;

        /// A system loops until stopped.
        public bool isPlaying => m_Playing;
        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; }
        /// Removes the live particles; there are none headless.
        public void Clear() { }
    }

    public class WindZone : Component
    {
        public float radius { get; set; } = 20f;
        public float windMain { get; set; } = 1f;
    }
}

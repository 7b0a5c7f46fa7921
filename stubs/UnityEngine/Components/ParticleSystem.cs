// Stand-in for UnityEngine.ParticleSystem (old properties and the modules) and ParticleSystemRenderer: values and play state, no particles (engine not available).
using System;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    /// <summary>
    /// Only two modes exist here. Unity also has horizontal and vertical billboards, mesh and none.
    /// </summary>
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1 }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public float lengthScale { get; set; } = 2f;
        public float velocityScale { get; set; }
        public float cameraVelocityScale { get; set; }
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float constant { get { return constantMax; } set { constantMax = value; } }
            public float curveMultiplier { get; set; }

            public MinMaxCurve(float constant) : this() { constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        // Modules are views on the system: setting a property on a copy changes the system.
        public struct MainModule
        {
            internal ParticleSystem m_ps;
            public MinMaxCurve startSize { get { return m_ps.m_curves[0]; } set { m_ps.m_curves[0] = value; } }
            public MinMaxCurve startSpeed { get { return m_ps.m_curves[1]; } set { m_ps.m_curves[1] = value; } }
            public MinMaxCurve gravityModifier { get { return m_ps.m_curves[2]; } set { m_ps.m_curves[2] = value; } }
        }

        public struct VelocityOverLifetimeModule
        {
            internal ParticleSystem m_ps;
            public MinMaxCurve x { get { return m_ps.m_curves[3]; } set { m_ps.m_curves[3] = value; } }
            public MinMaxCurve y { get { return m_ps.m_curves[4]; } set { m_ps.m_curves[4] = value; } }
            public MinMaxCurve z { get { return m_ps.m_curves[5]; } set { m_ps.m_curves[5] = value; } }
        }

        public struct ForceOverLifetimeModule
        {
            internal ParticleSystem m_ps;
            public MinMaxCurve x { get { return m_ps.m_curves[6]; } set { m_ps.m_curves[6] = value; } }
            public MinMaxCurve y { get { return m_ps.m_curves[7]; } set { m_ps.m_curves[7] = value; } }
            public MinMaxCurve z { get { return m_ps.m_curves[8]; } set { m_ps.m_curves[8] = value; } }
        }

        public struct ShapeModule
        {
            internal ParticleSystem m_ps;
            public float angle { get { return m_ps.m_shape_angle; } set { m_ps.m_shape_angle = value; } }
            public float radius { get { return m_ps.m_shape_radius; } set { m_ps.m_shape_radius = value; } }
            public Vector3 box { get { return m_ps.m_shape_box; } set { m_ps.m_shape_box = value; } }
            public float length { get { return m_ps.m_shape_length; } set { m_ps.m_shape_length = value; } }
        }

        // startSize, startSpeed, gravityModifier, velocity x/y/z, force x/y/z.
        internal MinMaxCurve[] m_curves = { 1f, 5f, 0f, 0f, 0f, 0f, 0f, 0f, 0f };
        internal float m_shape_angle = 25f, m_shape_radius = 1f, m_shape_length = 5f;
        internal Vector3 m_shape_box = Vector3.one;
        bool m_playing;
        double m_start;
        float m_time;

        public MainModule main { get { return new MainModule { m_ps = this }; } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule { m_ps = this }; } }
        public ForceOverLifetimeModule forceOverLifetime { get { return new ForceOverLifetimeModule { m_ps = this }; } }
        public ShapeModule shape { get { return new ShapeModule { m_ps = this }; } }

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5f;
        public float startSize { get { return m_curves[0].constant; } set { m_curves[0] = value; } }
        public float startSpeed { get { return m_curves[1].constant; } set { m_curves[1] = value; } }
        /// <summary>
        /// Stored on their own here. In Unity these old properties read and write the emission
        /// module, which this stub lacks.
        /// </summary>
        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;

        // Scaled player-loop time since Play; a non-looping system ends after delay + duration + lifetime.
        float Elapsed { get { return m_playing ? (float)(Time.s_time - m_start) : m_time; } }
        public bool isPlaying { get { return m_playing && (loop || Elapsed < startDelay + duration + startLifetime); } }

        void Each(bool withChildren, Action<ParticleSystem> action)
        {
            foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) action(ps);
        }
        public void Play(bool withChildren = true)
        {
            Each(withChildren, ps =>
            {
                if (ps.m_playing) return;
                ps.m_playing = true;
                ps.m_start = Time.s_time - ps.m_time;
            });
        }
        public void Pause(bool withChildren = true)
        {
            Each(withChildren, ps =>
            {
                ps.m_time = ps.Elapsed;
                ps.m_playing = false;
            });
        }
        public void Stop(bool withChildren = true)
        {
            Each(withChildren, ps =>
            {
                ps.m_playing = false;
                ps.m_time = 0f;
            });
        }
        /// <summary>
        /// Does nothing here, since no particles exist. Unity removes every live particle from the
        /// system (and from its children when asked).
        /// </summary>
        public void Clear(bool withChildren = true) { }
        // Jumps to time t (from the start when restart) and leaves the system paused there.
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            Each(withChildren, ps =>
            {
                ps.m_time = (restart ? 0f : ps.Elapsed) + t;
                ps.m_playing = false;
            });
        }
    }
}

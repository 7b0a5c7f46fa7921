// Stand-in for UnityEngine's AnimationCurve and Keyframe (engine not available).
using System;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    public class AnimationCurve
    {
        Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_keys.Clone(); }
            set
            {
                m_keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length { get { return m_keys.Length; } }

        public Keyframe this[int index] { get { return m_keys[index]; } }

        public int AddKey(float time, float value)
        {
            return AddKey(new Keyframe(time, value));
        }

        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_keys.Length && m_keys[i].time < key.time)
            {
                i++;
            }
            if (i < m_keys.Length && m_keys[i].time == key.time)
            {
                return -1;
            }
            Keyframe[] k = new Keyframe[m_keys.Length + 1];
            Array.Copy(m_keys, k, i);
            k[i] = key;
            Array.Copy(m_keys, i, k, i + 1, m_keys.Length - i);
            m_keys = k;
            return i;
        }

        // Cubic Hermite between neighbouring keys (out tangent of the left, in tangent of the right),
        // clamped to the first and last key outside the range; an infinite tangent makes a step.
        public float Evaluate(float time)
        {
            // Keyframes here have no weights and the curve has no wrap modes, so every segment is
            // a plain Hermite and the ends always clamp; Unity also supports weighted tangents and
            // pre- and post-wrap modes such as loop and ping-pong.
            int n = m_keys.Length;
            if (n == 0)
            {
                return 0f;
            }
            if (time <= m_keys[0].time)
            {
                return m_keys[0].value;
            }
            if (time >= m_keys[n - 1].time)
            {
                return m_keys[n - 1].value;
            }
            int i = 1;
            while (m_keys[i].time < time)
            {
                i++;
            }
            Keyframe k0 = m_keys[i - 1], k1 = m_keys[i];
            float dt = k1.time - k0.time;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float t = (time - k0.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * dt * k0.outTangent
                + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
        }
    }
}

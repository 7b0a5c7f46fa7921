// Stand-in for UnityEngine.Animator: no state machine; it remembers parameter values and the state last played, whose time runs with the player loop
// and fires its clip's events, passing their string parameter (engine not available). A trigger named "<current state>_<other>" moves to the other state, as the game's
// controllers name their transitions; a trigger that names a clip of the controller plays that clip.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, UnscaledTime = 2 }

    public enum QueueMode { CompleteOthers = 0, PlayNow = 4 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        internal float m_time, m_length;

        public bool IsName(string name) { return name == m_name || name == Animator.k_layer + m_name; }
        public float normalizedTime { get { return m_time; } }
        public float length { get { return m_length; } }
        public int shortNameHash { get { return Animator.StringToHash(m_name ?? ""); } }
        public int fullPathHash { get { return Animator.StringToHash(Animator.k_layer + m_name); } }
    }

    public class Animator : Behaviour
    {
        internal const string k_layer = "Base Layer.";
        // Length of a state whose clip the controller doesn't name (nothing in src pins it).
        const float k_default_length = 1f;
        static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();
        readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
        string m_state = "";
        float m_time;

        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }
        // A placeholder model's animator has an empty controller.
        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();

        // CRC-32 of the UTF-8 name; names seen here can be played back by hash.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1u));
            }
            int hash = (int)~crc;
            lock (s_names) s_names[hash] = name;
            return hash;
        }

        // Parameters this animator has been given so far.
        public AnimatorControllerParameter[] parameters
        {
            get
            {
                List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>();
                foreach (string key in m_params.Keys) list.Add(new AnimatorControllerParameter { name = key });
                return list.ToArray();
            }
        }
        public void SetTrigger(string name)
        {
            m_params[name] = true;
            if (m_state.Length > 0 && name.Length > m_state.Length + 1 && name.StartsWith(m_state + "_")) { Play(name.Substring(m_state.Length + 1)); return; }
            if (runtimeAnimatorController != null)
                foreach (AnimationClip c in runtimeAnimatorController.animationClips)
                    if (c != null && c.name == name) { Play(name, 0, 0f); return; }
        }
        public void ResetTrigger(string name) { m_params[name] = false; }
        public float GetFloat(string name)
        {
            object v;
            return m_params.TryGetValue(name, out v) && v is float ? (float)v : 0f;
        }

        // A new state starts at 0 unless a time is given; replaying the current state keeps its time.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (stateName.StartsWith(k_layer)) stateName = stateName.Substring(k_layer.Length);
            if (stateName != m_state)
            {
                m_state = stateName;
                m_time = 0f;
            }
            if (!float.IsNegativeInfinity(normalizedTime)) m_time = normalizedTime;
        }
        // Hash 0 or an unknown hash means the current state.
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string name;
            lock (s_names)
            {
                if (stateNameHash == 0 || !s_names.TryGetValue(stateNameHash, out name)) name = m_state;
            }
            Play(name, layer, normalizedTime);
        }

        AnimationClip Clip()
        {
            if (runtimeAnimatorController != null)
                foreach (AnimationClip c in runtimeAnimatorController.animationClips)
                    if (c != null && c.name == m_state) return c;
            return null;
        }
        float StateLength()
        {
            AnimationClip c = Clip();
            return c != null && c.length > 0f ? c.length : k_default_length;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_name = m_state, m_time = m_time, m_length = StateLength() };
        }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (m_state.Length == 0) return new AnimatorClipInfo[0];
            AnimationClip c = Clip() ?? new AnimationClip { name = m_state, length = k_default_length };
            return new AnimatorClipInfo[] { new AnimatorClipInfo { clip = c } };
        }

        // Called by the player loop while enabled; normalizedTime counts loops (1 = one clip length).
        void Update()
        {
            if (m_state.Length == 0) return;
            float dt = updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            string state = m_state;
            float length = StateLength(), from = m_time * length;
            m_time += dt * speed / length;
            AnimationClip c = Clip();
            if (c == null) return;
            // Events of the clip's first pass, in order, while the state lasts (a handler may play another state).
            foreach (AnimationEvent e in c.events)
                if (m_state == state && e.time >= from && e.time < m_time * length)
                    gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
        }
    }
}

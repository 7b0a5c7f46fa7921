// Stand-in for UnityEngine's AudioSource and AudioListener: no sound; a source "plays" for its clip's length of player-loop time (engine not available).
using System;

namespace UnityEngine
{
    public class AudioListener : Behaviour { }

    // Playback time is the loop's unscaled time (audio ignores timeScale), times pitch.
    public class AudioSource : Behaviour
    {
        bool m_playing;
        double m_start, m_one_shot_end;
        float m_paused_at;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        float Elapsed { get { return (float)(Time.s_unscaled - m_start) * pitch; } }

        public bool isPlaying
        {
            get { return m_playing && clip != null && (loop || Elapsed < clip.length) || Time.s_unscaled < m_one_shot_end; }
        }

        public float time
        {
            get
            {
                if (!m_playing || clip == null) return m_paused_at;
                float t = Elapsed;
                return loop && clip.length > 0f ? t % clip.length : Math.Min(t, clip.length);
            }
        }

        public void Play()
        {
            m_playing = clip != null;
            m_start = Time.s_unscaled;
        }
        public void Stop()
        {
            m_playing = false;
            m_paused_at = 0f;
            m_one_shot_end = 0;
        }
        public void Pause()
        {
            m_paused_at = time;
            m_playing = false;
        }
        /// <summary>
        /// volumeScale is ignored here; Unity scales the one-shot's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) m_one_shot_end = Math.Max(m_one_shot_end, Time.s_unscaled + clip.length / pitch);
        }
    }
}

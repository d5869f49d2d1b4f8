// Stand-in for the Unity engine (headless): audio as state holders. No sound is made; a source plays for its clip's
// length on the game clock (a blank placeholder clip is silent, so it ends at once).
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1 }

    public class AudioClip : Object
    {
        protected AudioClip() { }
        public float length { get; internal set; }
    }

    public class AudioListener : Behaviour
    {
        /// The master volume of all sound.
        public static float volume { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        float m_Volume = 1f, m_StartedAt;
        bool m_Playing;

        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float spatialBlend { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }

        public bool isPlaying => m_Playing && clip != null && Time.time - m_StartedAt < clip.length;

        public void Play()
        {
            if (clip == null) return;
            m_Playing = true;
            m_StartedAt = Time.time;
        }

        public void Stop() { m_Playing = false; }
    }
}

// Stand-in for UnityEngine's asset classes (text, textures, sprites, audio, materials, shaders, fonts, clips); art is a blank placeholder.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;

        public TextAsset() : this(new byte[0])
        {
        }

        internal TextAsset(byte[] bytes)
        {
            m_bytes = bytes;
        }

        public byte[] bytes
        {
            get { return m_bytes; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF'); }
        }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public float mipMapBias { get; set; }
    }

    public class Texture2D : Texture
    {
        // Size of a placeholder whose image size can't be read (nothing in src pins it).
        const int PLACEHOLDER_SIZE = 64;

        Texture2D() : this(PLACEHOLDER_SIZE, PLACEHOLDER_SIZE)
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Reads the size from a PNG header; pixels are not kept.
        public bool LoadImage(byte[] data)
        {
            bool png = data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            width = png ? (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19] : PLACEHOLDER_SIZE;
            height = png ? (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23] : PLACEHOLDER_SIZE;
            return png;
        }
    }

    public class RenderTexture : Texture
    {
        public int depth { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
    }

    public class AudioClip : Object
    {
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);

        public float length { get; set; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            lock (s_shaders)
            {
                Shader shader;
                if (!s_shaders.TryGetValue(name, out shader))
                {
                    // An unknown name gets a new shader, which is then reused for that name, so
                    // this never returns null; Unity returns null for a shader it can't find.
                    s_shaders[name] = shader = new Shader { name = name };
                }
                return shader;
            }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        internal Material(Material source) : this(source.shader)
        {
            mainTexture = source.mainTexture; renderQueue = source.renderQueue; m_values = new Dictionary<string, object>(source.m_values);
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        // Default queue of a placeholder material (nothing in src pins it).
        public int renderQueue { get; set; } = 2000;

        // A placeholder shader has every property.
        public bool HasProperty(string name)
        {
            return true;
        }

        public float GetFloat(string name)
        {
            object v;
            return m_values.TryGetValue(name, out v) && v is float ? (float)v : 0f;
        }

        public void SetFloat(string name, float value)
        {
            m_values[name] = value;
        }

        public void SetInt(string name, int value)
        {
            m_values[name] = (float)value;
        }

        public void SetVector(string name, Vector4 value)
        {
            m_values[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            m_values[name] = value;
        }
    }

    public class Font : Object
    {
        public void RequestCharactersInTexture(string characters)
        {
        }
    }

    // An event of a clip: the Animator stand-in sends functionName to its object when the clip's time passes time.
    public class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];

        /// <summary>
        /// Does nothing, whereas Unity poses the object as the clip is at the given time.
        /// </summary>
        public void SampleAnimation(GameObject go, float time)
        {
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
}

// Stand-in for UnityEngine's Renderer family, MeshFilter and Light: values only, nothing is drawn (engine not available).
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_shared;
        bool m_instanced;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        // No mesh here: an empty box at the object's position.
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // A renderer built without materials gets a plain default one, as every renderer in the game's prefabs has one.
        Material[] Shared
        {
            get { return m_shared ?? (m_shared = new Material[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } }); }
        }
        public Material sharedMaterial
        {
            get { Material[] s = Shared; return s.Length > 0 ? s[0] : null; }
            set { sharedMaterials = new Material[] { value }; }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])Shared.Clone(); }
            set { m_shared = value == null ? new Material[0] : (Material[])value.Clone(); m_instanced = false; }
        }
        // First access copies the shared materials for this renderer alone; setting one uses it as is.
        public Material[] materials
        {
            get
            {
                if (!m_instanced)
                {
                    Material[] s = Shared;
                    for (int i = 0; i < s.Length; i++)
                        if (s[i] != null) s[i] = new Material(s[i]) { name = s[i].name + " (Instance)" };
                    m_instanced = true;
                }
                return (Material[])m_shared.Clone();
            }
            set { sharedMaterials = value; m_instanced = true; }
        }
        public Material material
        {
            get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
            set { materials = new Material[] { value }; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public class MeshFilter : Component { }

    public class Light : Behaviour
    {
        public int cullingMask { get; set; } = -1;
    }
}

// Stand-in for UnityEngine.UI, UnityEngine.Events and UnityEngine.PostProcessing types that src names (engine not available).
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : Object { }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}

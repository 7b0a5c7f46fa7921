// Stand-in for UnityEngine.Camera: plain settings plus real perspective/orthographic mapping from its transform and the screen (engine not available).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Only the delegate type exists here. Unity also offers static onPreCull, onPreRender and
        /// onPostRender fields of this type, which this stub lacks.
        /// </summary>
        public delegate void CameraCallback(Camera cam);

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public bool allowHDR { get; set; }
        public RenderTexture targetTexture { get; set; }
        // Normalized viewport rectangle on the screen (or on the target texture).
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled) list.Add(c);
                return list.ToArray();
            }
        }
        public static Camera main
        {
            get
            {
                foreach (Camera c in allCameras)
                    if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        Rect PixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                Rect r = rect;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
        }
        public int pixelWidth { get { return (int)PixelRect.width; } }
        public int pixelHeight { get { return (int)PixelRect.height; } }
        /// <summary>
        /// Read-only here and always derived from the pixel rect (1 when its height is 0). Unity's
        /// aspect can also be set by hand until ResetAspect is called.
        /// </summary>
        public float aspect { get { Rect p = PixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

        // View space: camera at the origin looking down +z (Unity is left-handed), z = distance along forward.
        Vector3 ToView(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        Vector3 FromView(Vector3 view) { return transform.position + transform.rotation * view; }
        // Half height of the view at distance z; half width is that times aspect.
        float HalfHeight(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = ToView(position);
            float hh = HalfHeight(v.z);
            return new Vector3(0.5f + 0.5f * v.x / (hh * aspect), 0.5f + 0.5f * v.y / hh, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeight(position.z);
            return FromView(new Vector3((position.x - 0.5f) * 2f * hh * aspect, (position.y - 0.5f) * 2f * hh, position.z));
        }
        Vector3 ToScreen(Vector3 position)
        {
            Rect p = PixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }
        Vector3 ToViewport(Vector3 position)
        {
            Rect p = PixelRect;
            return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ToScreen(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ToViewport(position)); }

        // The ray starts on the near plane.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, orthographic ? transform.forward : near - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ToViewport(position)); }
    }
}

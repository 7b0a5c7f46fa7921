// Stand-in for UnityEngine's colliders, Rigidbody and Physics raycasts: shapes held as values, rays tested against them for real, no simulation (engine not available).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2 }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float sleepThreshold { get; set; } = 0.005f;
        public RigidbodyConstraints constraints { get; set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // The shape's box in the object's local space.
        internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.zero); } }

        // World axis-aligned box around the local box.
        public Bounds bounds
        {
            get
            {
                Matrix4x4 m = transform.localToWorldMatrix;
                Bounds lb = LocalBox;
                Vector3 e = lb.extents;
                Bounds b = new Bounds(m.MultiplyPoint3x4(lb.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(m.MultiplyPoint3x4(lb.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }

        static float C(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

        // Slab test in local space; a ray starting inside the shape doesn't hit it (as in Unity).
        internal bool Hit(Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Matrix4x4 w2l = transform.worldToLocalMatrix;
            Vector3 o = w2l.MultiplyPoint3x4(ray.origin), d = w2l.MultiplyVector(ray.direction);
            Bounds lb = LocalBox;
            Vector3 lo = lb.min, hi = lb.max;
            float near = float.NegativeInfinity, far = float.PositiveInfinity, sign = 0f;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                float oi = C(o, i), di = C(d, i);
                if (Mathf.Abs(di) < 1e-12f)
                {
                    if (oi < C(lo, i) || oi > C(hi, i)) return false;
                    continue;
                }
                float t1 = (C(lo, i) - oi) / di, t2 = (C(hi, i) - oi) / di;
                if (Mathf.Min(t1, t2) > near)
                {
                    near = Mathf.Min(t1, t2);
                    axis = i;
                    sign = di > 0f ? -1f : 1f;
                }
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (near > far || near < 0f) return false;
            Vector3 p = transform.localToWorldMatrix.MultiplyPoint3x4(o + d * near);
            // The face normal goes to world space through the inverse transpose: row 'axis' of worldToLocal.
            Vector3 n = new Vector3(w2l[axis, 0], w2l[axis, 1], w2l[axis, 2]) * sign;
            hit = new RaycastHit { point = p, normal = n.normalized, distance = (p - ray.origin).magnitude, collider = this };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBox { get { return new Bounds(center, size); } }
    }

    // Upright (Y axis) capsule; raycasts and bounds use its enclosing box.
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        internal override Bounds LocalBox { get { return new Bounds(center, new Vector3(2f * radius, Mathf.Max(height, 2f * radius), 2f * radius)); } }
    }

    // A bare 2D collider has no shape, so nothing overlaps it.
    public class Collider2D : Behaviour
    {
        public virtual bool OverlapPoint(Vector2 point) { return false; }
    }

    // A polygon in the object's local XY plane; a world point overlaps when it falls inside (even-odd rule).
    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];

        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 l = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            float x = l.x, y = l.y;
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = points[i], b = points[j];
                if ((a.y > y) != (b.y > y) && x < (b.x - a.x) * (y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return enabled && inside;
        }
    }

    // Over the enabled colliders of the active scene objects.
    public static class Physics
    {
        const int k_default_layers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = k_default_layers)
        {
            RaycastHit[] all = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = all.Length > 0 ? all[0] : default(RaycastHit);
            return all.Length > 0;
        }

        // Nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = k_default_layers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            RaycastHit hit;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Hit(ray, out hit) && hit.distance <= maxDistance) hits.Add(hit);
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }
}

// Stand-in for the Unity engine's physics: rays tested against box colliders that turn with their
// transform. Layer 2 (Ignore Raycast) and inactive objects are never hit, nor a box that holds the
// ray's origin.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        // Where the ray enters the box, or null when it misses it or starts inside it.
        internal RaycastHit? Intersect(Ray ray)
        {
            const float skin = 1e-4f;
            Quaternion rotation = transform.rotation;
            Vector3 offset = ray.origin - (transform.position + rotation * center);
            Vector3[] axes = { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward };
            float[] half = { size.x / 2, size.y / 2, size.z / 2 };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 normal = Vector3.zero;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                float o = Vector3.Dot(offset, axes[i]), d = Vector3.Dot(ray.direction, axes[i]);
                inside &= Math.Abs(o) <= half[i] + skin;
                if (Math.Abs(d) < 1e-7f)
                {
                    if (Math.Abs(o) > half[i]) return null;
                    continue;
                }
                float t1 = (-half[i] - o) / d, t2 = (half[i] - o) / d;
                if (Math.Min(t1, t2) > near)
                {
                    near = Math.Min(t1, t2);
                    normal = axes[i] * (d > 0 ? -1 : 1);
                }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (inside || near > far || near < 0) return null;
            return new RaycastHit { point = ray.origin + ray.direction * near, normal = normal, distance = near, collider = this };
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            return Hits(new Ray(origin, direction), maxDistance, DefaultRaycastLayers).Any();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = Hits(ray, float.PositiveInfinity, DefaultRaycastLayers).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            return Hits(ray, maxDistance, layerMask).ToArray();
        }

        private static IEnumerable<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask)
        {
            foreach (BoxCollider box in Engine.Components(typeof(BoxCollider)))
            {
                int layer = box.gameObject.layer;
                // Layer 2 is skipped even when layerMask includes it, unlike Unity, where only the
                // default mask leaves out Ignore Raycast.
                if (layer == 2 || (layerMask & (1 << layer)) == 0) continue;
                RaycastHit? hit = box.Intersect(ray);
                if (hit != null && hit.Value.distance <= maxDistance) yield return hit.Value;
            }
        }
    }

    public static class LayerMask
    {
        private static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>
        /// Only the built-in names are known, so any user-defined layer name gives -1 here, while
        /// Unity gives its configured index.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(builtIn, layerName);
        }
    }
}

// A plain stand-in for the Unity engine: sphere colliders, ray casts, the character controller,
// cameras and the navigation agent.
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider.transform; } }
    }

    public class ControllerColliderHit
    {
        public GameObject gameObject { get; internal set; }
    }

    // Every collider is a sphere: a radius round a centre given in the object's own space.
    public class Collider : Component
    {
        public bool enabled = true;
        public float radius = 0.5f;
        public Vector3 center;
        internal Vector3 WorldCenter { get { return transform.position + transform.rotation * center; } }
        internal bool Solid { get { return Alive && enabled && gameObject.activeInHierarchy; } }
    }

    public class SphereCollider : Collider { }
    public class CapsuleCollider : Collider { }

    public class CharacterController : Collider
    {
        public float height = 2;
        public bool isGrounded { get; private set; }

        /// <summary>
        /// Returns nothing, where Unity returns CollisionFlags, and it moves the whole way first
        /// and then pushes out of overlaps instead of sweeping, so a long step can pass through a
        /// collider.
        /// </summary>
        public void Move(Vector3 motion)
        {
            transform.position += motion;
            isGrounded = false;
            foreach (Collider other in Physics.Colliders().Where(c => c != this && !ReferenceEquals(c.gameObject, gameObject)))
            {
                // Soldiers stand upright, so one pushes another aside, never up or down.
                bool upright = other is CapsuleCollider || other is CharacterController;
                Vector3 apart = WorldCenter - other.WorldCenter;
                if (upright) apart.y = 0;
                float reach = radius + other.radius, distance = apart.magnitude;
                if (distance >= reach) continue;
                Vector3 normal = distance > 1e-5f ? apart / distance : upright ? transform.rotation * new Vector3(0, 0, -1) : new Vector3(0, 1, 0);
                transform.position += normal * (reach - distance);
                if (normal.y > 0.5f) isGrounded = true;
                var hit = new ControllerColliderHit { gameObject = other.gameObject };
                foreach (MonoBehaviour m in gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (m.enabled) Engine.Callback(m, "OnControllerColliderHit", hit);
            }
        }
    }

    public static class Physics
    {
        public static Vector3 gravity { get { return new Vector3(0, -9.81f, 0); } }
        internal static Collider[] Colliders() { return Engine.objects.SelectMany(o => o.components).OfType<Collider>().Where(c => c.Solid).ToArray(); }

        /// <summary>The nearest collider along the ray, leaving out one that holds the ray's origin.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            foreach (Collider c in Colliders())
            {
                Vector3 toOrigin = ray.origin - c.WorldCenter;
                float b = Vector3.Dot(toOrigin, ray.direction), q = Vector3.Dot(toOrigin, toOrigin) - c.radius * c.radius;
                if (q <= 0 || b > 0 || b * b - q < 0) continue;
                float t = -b - Mathf.Sqrt(b * b - q);
                if (t < hitInfo.distance) hitInfo = new RaycastHit { distance = t, point = ray.origin + ray.direction * t, collider = c };
            }
            return hitInfo.collider != null;
        }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        /// <summary>
        /// Takes the first enabled camera on an active object, whereas Unity's main is the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled); } }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2), half = Screen.height / 2f;
            var local = new Vector3((pos.x - Screen.width / 2f) / half * tan, (pos.y - half) / half * tan, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }
}

namespace UnityEngine.AI
{
    /// <summary>Walks a straight line to its destination, facing it, while enabled.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        bool hasDestination;
        Vector3 destination;

        public bool SetDestination(Vector3 target) { destination = target; hasDestination = true; return true; }
        internal override void OnEnabledChanged() { if (!enabled) hasDestination = false; }
        internal override void OnCloned() { hasDestination = false; }

        internal override void Step()
        {
            if (!hasDestination) return;
            Vector3 way = destination - transform.position;
            way.y = 0;
            if (way.magnitude < 1e-3f) return;
            transform.rotation = Quaternion.Euler(0, Mathf.Atan2(way.x, way.z) * Mathf.Rad2Deg, 0);
            float stride = speed * Time.deltaTime;
            transform.position += way.magnitude <= stride ? way : way.normalized * stride;
        }
    }
}

// Stand-in for the Unity engine's physics (UnityEngine): rigid bodies stepped once a frame, bumpers as
// spheres that rest on boxes and touch each other, and raycasts against boxes by layer.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1 }

    /// <summary>A body; to the physics step it is a sphere of radius 0.5 x its x scale.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public float drag;
        public float mass = 1;
        internal Vector3 force;

        /// <summary>Force acts over the next step, Impulse at once; a kinematic body takes neither.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Impulse) velocity += force / mass;
            else this.force += force;
        }

        internal float radius => 0.5f * transform.lossyScale.x;
    }

    /// <summary>An axis-aligned box round the object's position, size x scale across.</summary>
    public class BoxCollider : Component
    {
        public Vector3 size = Vector3.one;
        public bool isTrigger;

        internal Vector3 min => transform.position - Vector3.Scale(size, transform.lossyScale) / 2;
        internal Vector3 max => transform.position + Vector3.Scale(size, transform.lossyScale) / 2;
    }

    public class Collision
    {
        internal Collision(GameObject other) { gameObject = other; }

        public GameObject gameObject { get; }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static HashSet<(Rigidbody, Rigidbody)> contacts = new HashSet<(Rigidbody, Rigidbody)>();

        /// <summary>True when the ray meets, within maxDistance, an active box on a layer in the mask (triggers too) that it starts outside of.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            Vector3 d = direction.normalized;
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                Vector3 min = box.min, max = box.max;
                for (int axis = 0; axis < 3; axis++)
                {
                    float o = origin[axis], dir = d[axis], lo = min[axis], hi = max[axis];
                    if (Mathf.Abs(dir) < 1E-08f)
                    {
                        if (o < lo || o > hi) exit = float.NegativeInfinity;
                        continue;
                    }
                    float t1 = (lo - o) / dir, t2 = (hi - o) / dir;
                    enter = System.Math.Max(enter, System.Math.Min(t1, t2));
                    exit = System.Math.Min(exit, System.Math.Max(t1, t2));
                }
                if (enter >= 0 && enter <= exit && enter <= maxDistance) return true;
            }
            return false;
        }

        /// <summary>
        /// Moves each non-kinematic body by gravity, its forces and drag; one that comes down on a solid
        /// box from above rests on its top. Overlapping bodies are pushed apart, and each new contact is told to both sides.
        /// </summary>
        internal static void step(float dt)
        {
            Rigidbody[] bodies = Object.FindObjectsOfType<Rigidbody>();
            BoxCollider[] floors = Object.FindObjectsOfType<BoxCollider>().Where(b => !b.isTrigger).ToArray();
            foreach (Rigidbody b in bodies.Where(b => !b.isKinematic))
            {
                b.velocity += (gravity + b.force / b.mass) * dt;
                b.force = Vector3.zero;
                b.velocity *= Mathf.Max(0, 1 - b.drag * dt);
                float bottomBefore = b.transform.position.y - b.radius;
                Vector3 p = b.transform.position + b.velocity * dt;
                foreach (BoxCollider box in floors)
                {
                    Vector3 min = box.min, max = box.max;
                    if (p.x >= min.x && p.x <= max.x && p.z >= min.z && p.z <= max.z && bottomBefore >= max.y - 0.01f && p.y - b.radius <= max.y)
                    {
                        p.y = max.y + b.radius;
                        if (b.velocity.y < 0) b.velocity.y = 0;
                    }
                }
                b.transform.position = p;
            }

            var touching = new HashSet<(Rigidbody, Rigidbody)>();
            var started = new List<(Rigidbody, Rigidbody)>();
            for (int i = 0; i < bodies.Length; i++)
                for (int j = i + 1; j < bodies.Length; j++)
                {
                    Rigidbody a = bodies[i], b = bodies[j];
                    Vector3 between = b.transform.position - a.transform.position;
                    float distance = between.magnitude, reach = a.radius + b.radius;
                    if ((a.isKinematic && b.isKinematic) || distance > reach + 0.001f) continue;
                    if (distance < reach)
                    {
                        Vector3 normal = distance > 1E-05f ? between / distance : Vector3.right;
                        float shareOfA = a.isKinematic ? 0 : b.isKinematic ? 1 : 0.5f;
                        a.transform.position -= normal * (reach - distance) * shareOfA;
                        b.transform.position += normal * (reach - distance) * (1 - shareOfA);
                    }
                    touching.Add((a, b));
                    if (!contacts.Contains((a, b))) started.Add((a, b));
                }
            contacts = touching;
            foreach ((Rigidbody a, Rigidbody b) in started)
            {
                foreach (MonoBehaviour mb in a.gameObject.components.OfType<MonoBehaviour>()) mb.send("OnCollisionEnter", new Collision(b.gameObject));
                foreach (MonoBehaviour mb in b.gameObject.components.OfType<MonoBehaviour>()) mb.send("OnCollisionEnter", new Collision(a.gameObject));
            }
        }
    }
}

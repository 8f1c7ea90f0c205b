// A stand-in for the Unity engine: raycasts against box and mesh colliders, rigidbodies and triggers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public enum ForceMode { Force }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum PhysicMaterialCombine { Average, Minimum, Multiply, Maximum }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction;
        public float staticFriction;
        public PhysicMaterialCombine frictionCombine;
        public PhysicMaterialCombine bounceCombine;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;

        internal abstract bool Raycast(Ray ray, float maxDistance, out RaycastHit hit);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        // The axis-aligned bounds of the box as its transform turns and scales it.
        internal (Vector3 min, Vector3 max) Bounds()
        {
            Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
            for (int corner = 0; corner < 8; corner++)
            {
                Vector3 offset = new Vector3((corner & 1) == 0 ? -0.5f : 0.5f, (corner & 2) == 0 ? -0.5f : 0.5f, (corner & 4) == 0 ? -0.5f : 0.5f);
                Vector3 point = transform.TransformPoint(center + Vector3.Scale(offset, size));
                for (int axis = 0; axis < 3; axis++)
                {
                    min[axis] = Math.Min(min[axis], point[axis]);
                    max[axis] = Math.Max(max[axis], point[axis]);
                }
            }
            return (min, max);
        }

        /// <summary>
        /// Tests the box's axis-aligned bounds, so a rotated box is hit as its larger enclosing box
        /// and the normal always lies along a world axis, unlike Unity, which tests the oriented
        /// box.
        /// </summary>
        internal override bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            (Vector3 min, Vector3 max) = Bounds();
            float near = float.MinValue, far = float.MaxValue;
            int nearAxis = 0;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(ray.direction[axis]) < 1e-9f)
                {
                    if (ray.origin[axis] < min[axis] || ray.origin[axis] > max[axis]) return false;
                    continue;
                }
                float t1 = (min[axis] - ray.origin[axis]) / ray.direction[axis];
                float t2 = (max[axis] - ray.origin[axis]) / ray.direction[axis];
                if (Math.Min(t1, t2) > near) { near = Math.Min(t1, t2); nearAxis = axis; }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            // A ray that starts inside the box does not hit it.
            if (near < 0 || near > far || near > maxDistance) return false;
            Vector3 normal = Vector3.zero;
            normal[nearAxis] = -Math.Sign(ray.direction[nearAxis]);
            hit = new RaycastHit { point = ray.origin + near * ray.direction, normal = normal, distance = near, collider = this };
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        private Triangle[] worldTriangles;
        private (Vector3, Quaternion, Vector3, Mesh) pose;

        private struct Triangle
        {
            public Vector3 a, edge1, edge2, normal, min, max;
        }

        // Front faces only, as Unity's raycasts against a mesh.
        internal override bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            if (sharedMesh == null) return false;
            // Triangles are first culled against the box around the ray up to 1e5 units, so a hit
            // farther than that can be missed even with an infinite distance, where Unity would
            // report it.
            Vector3 end = ray.origin + Math.Min(maxDistance, 1e5f) * ray.direction;
            float best = maxDistance;
            bool found = false;
            Triangle[] triangles = WorldTriangles();
            for (int i = 0; i < triangles.Length; i++)
            {
                ref Triangle triangle = ref triangles[i];
                if (Math.Max(ray.origin.x, end.x) < triangle.min.x || Math.Min(ray.origin.x, end.x) > triangle.max.x
                    || Math.Max(ray.origin.y, end.y) < triangle.min.y || Math.Min(ray.origin.y, end.y) > triangle.max.y
                    || Math.Max(ray.origin.z, end.z) < triangle.min.z || Math.Min(ray.origin.z, end.z) > triangle.max.z
                    || Vector3.Dot(triangle.normal, ray.direction) >= 0) continue;
                Vector3 p = Vector3.Cross(ray.direction, triangle.edge2);
                float determinant = Vector3.Dot(triangle.edge1, p);
                Vector3 s = ray.origin - triangle.a;
                float u = Vector3.Dot(s, p) / determinant;
                if (u < 0 || u > 1) continue;
                Vector3 q = Vector3.Cross(s, triangle.edge1);
                float v = Vector3.Dot(ray.direction, q) / determinant;
                if (v < 0 || u + v > 1) continue;
                float distance = Vector3.Dot(triangle.edge2, q) / determinant;
                if (distance < 0 || distance > best) continue;
                best = distance;
                found = true;
                hit = new RaycastHit { point = ray.origin + distance * ray.direction, normal = triangle.normal, distance = distance, collider = this };
            }
            return found;
        }

        // The mesh's triangles under its transform, worked out again when the transform or the mesh changes.
        private Triangle[] WorldTriangles()
        {
            var current = (transform.position, transform.rotation, transform.localScale, sharedMesh);
            if (worldTriangles != null && current.Equals(pose)) return worldTriangles;
            Vector3[] vertices = sharedMesh.vertices.Select(transform.TransformPoint).ToArray();
            int[] triangles = sharedMesh.triangles;
            worldTriangles = new Triangle[triangles.Length / 3];
            for (int i = 0; i < worldTriangles.Length; i++)
            {
                Vector3 a = vertices[triangles[3 * i]], b = vertices[triangles[3 * i + 1]], c = vertices[triangles[3 * i + 2]];
                worldTriangles[i] = new Triangle
                {
                    a = a, edge1 = b - a, edge2 = c - a, normal = Vector3.Cross(b - a, c - a).normalized,
                    min = new Vector3(Math.Min(a.x, Math.Min(b.x, c.x)), Math.Min(a.y, Math.Min(b.y, c.y)), Math.Min(a.z, Math.Min(b.z, c.z))),
                    max = new Vector3(Math.Max(a.x, Math.Max(b.x, c.x)), Math.Max(a.y, Math.Max(b.y, c.y)), Math.Max(a.z, Math.Max(b.z, c.z)))
                };
            }
            pose = current;
            return worldTriangles;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        public Vector3 velocity;
        [NonSerialized] internal Vector3 force;

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        /// <summary>
        /// The mode argument is ignored; with Force, the only mode here, this matches Unity: forces
        /// add up, and the next Step applies the sum over one step divided by mass, then clears it.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => this.force += force;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        private const int DefaultRaycastLayers = ~(1 << 2);
        internal static readonly List<(Collider, Collider)> contacts = new List<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Cast(ray, maxDistance, layerMask, null, false, out hitInfo);

        private static IEnumerable<Collider> Colliders() => EngineLoop.ActiveObjects().SelectMany(o => o.components).OfType<Collider>().Where(c => c.enabled);

        private static bool Cast(Ray ray, float maxDistance, int layerMask, GameObject ignored, bool solidOnly, out RaycastHit hitInfo)
        {
            hitInfo = default;
            bool found = false;
            foreach (Collider collider in Colliders())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0 || collider.gameObject == ignored || solidOnly && collider.isTrigger) continue;
                if (collider.Raycast(ray, found ? hitInfo.distance : maxDistance, out RaycastHit hit))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        // One fixed step: gravity, forces, drag, frozen axes, the move; then the trigger messages.
        internal static void Step(float deltaTime)
        {
            List<Rigidbody> bodies = EngineLoop.ActiveObjects().SelectMany(o => o.components).OfType<Rigidbody>().ToList();
            Dictionary<Rigidbody, Ray> moves = new Dictionary<Rigidbody, Ray>();
            foreach (Rigidbody body in bodies)
            {
                Vector3 start = body.transform.position;
                if (!body.isKinematic) Move(body, deltaTime);
                moves[body] = new Ray(start, body.transform.position - start);
            }
            UpdateTriggers(bodies, moves);
        }

        /// <summary>
        /// Unlike Unity's solver, only the body's first enabled solid box is swept, and it just
        /// stops short on the blocked axis: no bounce, friction, rotation or push on the other
        /// body, and shared physic materials are never read.
        /// </summary>
        private static void Move(Rigidbody body, float deltaTime)
        {
            Vector3 velocity = body.velocity;
            if (body.useGravity) velocity += deltaTime * gravity;
            velocity += deltaTime / body.mass * body.force;
            body.force = Vector3.zero;
            velocity *= Mathf.Clamp01(1 - body.drag * deltaTime);
            for (int axis = 0; axis < 3; axis++)
            {
                if (((int)body.constraints & (2 << axis)) != 0) velocity[axis] = 0;
            }

            // A body with a solid box stops where a ray along its move, axis by axis, meets another solid collider.
            BoxCollider box = body.gameObject.components.OfType<BoxCollider>().FirstOrDefault(c => c.enabled && !c.isTrigger);
            Vector3 position = body.transform.position;
            for (int axis = 0; axis < 3; axis++)
            {
                float step = velocity[axis] * deltaTime;
                if (step == 0) continue;
                if (box != null)
                {
                    (Vector3 min, Vector3 max) = box.Bounds();
                    float extent = (max[axis] - min[axis]) / 2;
                    Vector3 direction = Vector3.zero;
                    direction[axis] = Math.Sign(step);
                    Ray ray = new Ray((min + max) / 2, direction);
                    if (Cast(ray, extent + Math.Abs(step), DefaultRaycastLayers, body.gameObject, true, out RaycastHit hit))
                    {
                        step = Math.Sign(step) * Math.Max(0, hit.distance - extent - 0.001f);
                        velocity[axis] = 0;
                    }
                }
                position[axis] += step;
                body.transform.position = position;
            }
            body.velocity = velocity;
        }

        // A body's box overlapping another box, or its move crossing a mesh collider, where either side is a trigger.
        private static void UpdateTriggers(List<Rigidbody> bodies, Dictionary<Rigidbody, Ray> moves)
        {
            // A mesh collider is found only through a body's move in this step, so a body resting
            // inside a mesh trigger gets OnTriggerExit on the next step rather than OnTriggerStay
            // as in Unity.
            List<Collider> colliders = Colliders().ToList();
            List<(Collider, Collider)> touching = new List<(Collider, Collider)>();
            HashSet<(Collider, Collider)> pairs = new HashSet<(Collider, Collider)>();
            foreach (Rigidbody body in bodies)
            {
                Ray move = moves[body];
                float moveLength = Vector3.Distance(move.origin, body.transform.position);
                foreach (BoxCollider box in body.gameObject.components.OfType<BoxCollider>().Where(c => c.enabled))
                {
                    (Vector3 min, Vector3 max) = box.Bounds();
                    foreach (Collider other in colliders)
                    {
                        if (other.gameObject == body.gameObject || !box.isTrigger && !other.isTrigger || pairs.Contains((other, box))) continue;
                        bool touches = other is BoxCollider otherBox ? Overlap(min, max, otherBox.Bounds())
                            : moveLength > 0 && other.Raycast(move, moveLength, out _);
                        if (touches && pairs.Add((box, other))) touching.Add((box, other));
                    }
                }
            }
            // In the order the objects were made, so that a run repeats.
            HashSet<(Collider, Collider)> before = new HashSet<(Collider, Collider)>(contacts);
            foreach ((Collider a, Collider b) in touching)
            {
                SendTrigger(a, b, before.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            foreach ((Collider a, Collider b) in contacts.Where(pair => !pairs.Contains(pair)).ToList())
            {
                if (a != null && b != null && a.enabled && b.enabled) SendTrigger(a, b, "OnTriggerExit");
            }
            contacts.Clear();
            contacts.AddRange(touching);
        }

        private static void SendTrigger(Collider a, Collider b, string message)
        {
            EngineLoop.SendToObject(a.gameObject, message, b);
            EngineLoop.SendToObject(b.gameObject, message, a);
        }

        private static bool Overlap(Vector3 min, Vector3 max, (Vector3 min, Vector3 max) other)
        {
            for (int axis = 0; axis < 3; axis++)
            {
                if (max[axis] <= other.min[axis] || min[axis] >= other.max[axis]) return false;
            }
            return true;
        }
    }
}

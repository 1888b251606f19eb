// Stand-in for Unity's physics, camera and pointer input: colliders are upright cylinders fitted to the object's scale; no rotation, no joints, no meshes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    public sealed class Rigidbody : Component
    {
        Vector3 force;

        public bool isKinematic;
        public Vector3 velocity;
        public float mass = 1;

        public void AddForce(Vector3 value, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Impulse)
            {
                velocity += value / mass;
            }
            else
            {
                force += value;
            }
        }

        internal Vector3 TakeAcceleration()
        {
            Vector3 a = Physics.gravity + force / mass;
            force = Vector3.zero;
            return a;
        }
    }

    /// <summary>
    /// An upright cylinder: a unit mesh scaled (d, h, d) has diameter d and height h.
    /// </summary>
    public class Collider : Component
    {
        static int count;
        internal readonly int id = ++count;
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        internal Vector3 center { get { return transform.position; } }
        internal float radius { get { Vector3 s = transform.lossyScale; return 0.5f * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z)); } }
        internal float halfHeight { get { return 0.5f * Mathf.Abs(transform.lossyScale.y); } }
    }

    public sealed class MeshCollider : Collider { }

    /// <summary>
    /// This is the same upright cylinder as every Collider here: unlike Unity's, it has no radius
    /// or center of its own and no sphere shape.
    /// </summary>
    public sealed class SphereCollider : Collider { }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public sealed class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;
    }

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

    public struct LayerMask
    {
        /// <summary>
        /// The project's layer table, filled by the host.
        /// </summary>
        public static readonly Dictionary<string, int> layers = new Dictionary<string, int>();

        int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
        public static int NameToLayer(string name) { return layers.TryGetValue(name, out int layer) ? layer : -1; }
    }

    public static class Physics
    {
        public const float STEP = 0.02f;
        const float TOUCH = 1e-4f;
        /// <summary>
        /// Share of horizontal speed a body resting on something keeps each step.
        /// </summary>
        const float FRICTION = 0.8f;

        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(int, int)> touching = new HashSet<(int, int)>();

        internal static void Reset()
        {
            touching.Clear();
        }

        static IEnumerable<Collider> Colliders()
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled);
        }

        static Rigidbody Dynamic(Collider c)
        {
            Rigidbody body = c.GetComponent<Rigidbody>();
            return body != null && !body.isKinematic ? body : null;
        }

        /// <summary>
        /// Moves the dynamic bodies, then pushes each out of what it overlaps, from the lowest up.
        /// </summary>
        internal static void Step(float dt)
        {
            Collider[] colliders = Colliders().ToArray();
            List<Collider> moving = colliders.Where(c => Dynamic(c) != null).ToList();
            foreach (Collider c in moving)
            {
                Rigidbody body = Dynamic(c);
                Vector3 a = body.TakeAcceleration();
                c.transform.position += body.velocity * dt + a * (0.5f * dt * dt);
                body.velocity += a * dt;
            }
            moving.Sort((a, b) => a.center.y.CompareTo(b.center.y));

            HashSet<Collider> resolved = new HashSet<Collider>();
            HashSet<(int, int)> touches = new HashSet<(int, int)>();
            List<(Collider, Collider, Vector3)> begun = new List<(Collider, Collider, Vector3)>();
            foreach (Collider x in moving)
            {
                Rigidbody body = Dynamic(x);
                bool resting = false;
                foreach (Collider y in colliders)
                {
                    Rigidbody other = Dynamic(y);
                    // The lighter body gives way; of two alike, the one above.
                    if (y == x || (other != null && other.mass < body.mass) || (other != null && other.mass == body.mass && !resolved.Contains(y)))
                    {
                        continue;
                    }
                    Vector3 p = x.center, q = y.center;
                    float dx = p.x - q.x, dz = p.z - q.z, dy = p.y - q.y;
                    float distance = Mathf.Sqrt(dx * dx + dz * dz);
                    float horizontal = x.radius + y.radius - distance;
                    float vertical = x.halfHeight + y.halfHeight - Mathf.Abs(dy);
                    if (horizontal <= -TOUCH || vertical <= -TOUCH)
                    {
                        continue;
                    }
                    (int, int) pair = (Math.Min(x.id, y.id), Math.Max(x.id, y.id));
                    touches.Add(pair);
                    if (!touching.Contains(pair))
                    {
                        begun.Add((x, y, ClosestPoint(y, p)));
                    }
                    if (horizontal <= 0 || vertical <= 0)
                    {
                        continue;
                    }
                    Vector3 v = body.velocity;
                    if (vertical < horizontal)
                    {
                        float side = dy >= 0 ? 1 : -1;
                        x.transform.position += new Vector3(0, side * vertical, 0);
                        v.y = side > 0 ? Mathf.Max(v.y, 0) : Mathf.Min(v.y, 0);
                        resting |= side > 0;
                    }
                    else
                    {
                        Vector3 n = distance > 1e-6f ? new Vector3(dx / distance, 0, dz / distance) : new Vector3(1, 0, 0);
                        x.transform.position += n * horizontal;
                        float into = Vector3.Dot(v, n);
                        if (into < 0)
                        {
                            v -= n * into;
                        }
                    }
                    body.velocity = v;
                }
                if (resting)
                {
                    body.velocity = new Vector3(body.velocity.x * FRICTION, body.velocity.y, body.velocity.z * FRICTION);
                }
                resolved.Add(x);
            }
            touching = touches;
            foreach ((Collider x, Collider y, Vector3 point) in begun)
            {
                CollisionEnter(x, y, point);
                CollisionEnter(y, x, point);
            }
        }

        static void CollisionEnter(Collider self, Collider other, Vector3 point)
        {
            Collision collision = new Collision { gameObject = other.gameObject, contacts = new[] { new ContactPoint { point = point } } };
            foreach (MonoBehaviour b in self.GetComponents<MonoBehaviour>())
            {
                // Only active, enabled behaviours hear OnCollisionEnter, whereas Unity also sends
                // collision messages to disabled behaviours.
                if (b.isActiveAndEnabled)
                {
                    Loop.Send(b, "OnCollisionEnter", collision);
                }
            }
        }

        static Vector3 ClosestPoint(Collider c, Vector3 p)
        {
            Vector3 q = c.center;
            Vector3 flat = new Vector3(p.x - q.x, 0, p.z - q.z);
            if (flat.magnitude > c.radius)
            {
                flat = flat.normalized * c.radius;
            }
            return new Vector3(q.x + flat.x, Mathf.Clamp(p.y, q.y - c.halfHeight, q.y + c.halfHeight), q.z + flat.z);
        }

        /// <summary>
        /// The nearest collider the ray enters within the distance.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit { distance = maxDistance };
            Vector3 o = ray.origin, d = ray.direction;
            foreach (Collider c in Colliders())
            {
                Vector3 q = c.center;
                float r = c.radius, top = q.y + c.halfHeight, bottom = q.y - c.halfHeight;
                float fx = o.x - q.x, fz = o.z - q.z;
                float a = d.x * d.x + d.z * d.z, b = 2 * (fx * d.x + fz * d.z), k = fx * fx + fz * fz - r * r;
                List<float> entries = new List<float>();
                if (a > 1e-9f && k > 0 && b * b - 4 * a * k >= 0)
                {
                    float t = (-b - Mathf.Sqrt(b * b - 4 * a * k)) / (2 * a);
                    float y = o.y + t * d.y;
                    if (y >= bottom && y <= top)
                    {
                        entries.Add(t);
                    }
                }
                foreach (float plane in new[] { top, bottom })
                {
                    float t = Mathf.Abs(d.y) > 1e-9f ? (plane - o.y) / d.y : -1;
                    Vector3 at = o + d * t;
                    if ((plane == top ? o.y > top : o.y < bottom) && (at.x - q.x) * (at.x - q.x) + (at.z - q.z) * (at.z - q.z) <= r * r)
                    {
                        entries.Add(t);
                    }
                }
                foreach (float t in entries)
                {
                    if (t >= 0 && t < hit.distance)
                    {
                        hit = new RaycastHit { distance = t, point = o + d * t, collider = c };
                    }
                }
            }
            return hit.collider != null;
        }

        /// <summary>
        /// Colliders on the mask's layers within radius of the upright segment between the two points.
        /// </summary>
        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask)
        {
            // Only the heights of the two points shape the segment, and their midpoint fixes its
            // horizontal place. A slanted pair of points is therefore treated as an upright
            // segment, unlike Unity's capsule between any two points.
            float low = Mathf.Min(point0.y, point1.y), high = Mathf.Max(point0.y, point1.y);
            Vector3 middle = (point0 + point1) * 0.5f;
            return Colliders().Where(c =>
            {
                Vector3 q = c.center;
                float dx = q.x - middle.x, dz = q.z - middle.z;
                float h = Mathf.Max(0, Mathf.Sqrt(dx * dx + dz * dz) - c.radius);
                float v = Mathf.Max(0, Mathf.Max(q.y - c.halfHeight - high, low - q.y - c.halfHeight));
                return (layerMask & (1 << c.gameObject.layer)) != 0 && h * h + v * v < radius * radius;
            }).ToArray();
        }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    /// <summary>
    /// A perspective camera of 60 degrees over the whole screen.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        const float FIELD_OF_VIEW = 60;

        public Rect rect = new Rect(0, 0, 1, 1);
        public Color backgroundColor;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        /// <summary>
        /// Takes the first enabled camera on an active object, with no tag check, whereas Unity's
        /// Camera.main needs the MainCamera tag.
        /// </summary>
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled); } }

        static float TanHalf { get { return Mathf.Tan(FIELD_OF_VIEW * Mathf.PI / 360); } }
        static float Aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// Both this and WorldToScreenPoint map over the whole screen and ignore rect, whereas
        /// Unity maps through the camera's viewport rect.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 direction = new Vector3((position.x / Screen.width * 2 - 1) * TanHalf * Aspect, (position.y / Screen.height * 2 - 1) * TanHalf, 1);
            return new Ray(transform.position, transform.rotation * direction);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((p.x / (p.z * TanHalf * Aspect) + 1) * 0.5f * Screen.width, (p.y / (p.z * TanHalf) + 1) * 0.5f * Screen.height, p.z);
        }
    }

    /// <summary>
    /// The pointer, whose position and button the host sets between frames.
    /// </summary>
    public static class Input
    {
        static bool pressed, previous, down, up;

        public static Vector3 mousePosition { get; private set; }

        public static void SetPointer(Vector2 position, bool isPressed)
        {
            mousePosition = position;
            pressed = isPressed;
        }

        internal static void Reset()
        {
            pressed = previous = down = up = false;
            mousePosition = Vector3.zero;
        }

        internal static void BeginFrame()
        {
            down = pressed && !previous;
            up = !pressed && previous;
            previous = pressed;
        }

        /// <summary>
        /// The button argument is ignored and every button reports the one pointer state, whereas
        /// Unity tracks buttons 0, 1 and 2 separately.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return down; }
        public static bool GetMouseButton(int button) { return pressed; }
        public static bool GetMouseButtonUp(int button) { return up; }
    }
}

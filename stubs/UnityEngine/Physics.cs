// Stand-in for the engine: plain physics. Bodies move by their velocity, rays meet box and mesh colliders,
// and the character controller stops where a ray along its move meets a collider. Contacts are not
// detected: the host sends them.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the engine's physics without contacts: bodies integrate their own forces, and rays
    /// test box and mesh colliders one by one. ForceMode lacks Unity's Acceleration and
    /// VelocityChange.
    /// </summary>
    public enum ForceMode { Force, Impulse }

    [Flags]
    public enum CollisionFlags { None = 0, CollidedSides = 1, CollidedAbove = 2, Below = 4 }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public int triangleIndex;
        public Collider collider;
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    // Built by the host for OnCollisionEnter and OnCollisionExit.
    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;
        public Collision(GameObject pGameObject, params ContactPoint[] pContacts) { gameObject = pGameObject; contacts = pContacts; }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return Cast(ray, out hitInfo, distance, layerMask, null);
        }

        // The nearest hit of enabled, solid colliders on live objects in the mask, outside pIgnore's hierarchy.
        internal static bool Cast(Ray pRay, out RaycastHit pHit, float pDistance, int pMask, Transform pIgnore)
        {
            pHit = new RaycastHit();
            pHit.distance = pDistance;
            bool lFound = false;
            foreach (GameObject go in GameObject.sAll) {
                if (!go.live || (pMask & (1 << go.layer)) == 0 || Within(go.transform, pIgnore)) continue;
                foreach (Component c in go.mComponents) {
                    Collider lCollider = c as Collider;
                    RaycastHit lHit;
                    if (lCollider != null && lCollider.enabled && !lCollider.isTrigger && !c.mDestroyed && lCollider.Intersect(pRay, out lHit) && lHit.distance <= pHit.distance) {
                        lHit.collider = lCollider;
                        pHit = lHit;
                        lFound = true;
                    }
                }
            }
            return lFound;
        }

        static bool Within(Transform t, Transform pRoot)
        {
            for (; pRoot != null && t != null; t = t.parent) {
                if (t == pRoot) return true;
            }
            return false;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        // Host side: triggers are not met by rays or moves.
        public bool isTrigger;
        internal virtual bool Intersect(Ray pRay, out RaycastHit pHit) { pHit = new RaycastHit(); return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        // Slab test in the collider's local space.
        internal override bool Intersect(Ray pRay, out RaycastHit pHit)
        {
            pHit = new RaycastHit();
            Matrix4x4 lToLocal = transform.worldToLocalMatrix;
            Vector3 o = lToLocal.MultiplyPoint(pRay.origin) - center, d = lToLocal.MultiplyVector(pRay.direction);
            float lNear = float.NegativeInfinity, lFar = float.PositiveInfinity;
            int lAxis = 0;
            float[] lO = { o.x, o.y, o.z }, lD = { d.x, d.y, d.z }, lHalf = { size.x / 2, size.y / 2, size.z / 2 };
            for (int i = 0; i < 3; i++) {
                if (Math.Abs(lD[i]) < 1e-9f) {
                    if (Math.Abs(lO[i]) > lHalf[i]) return false;
                    continue;
                }
                float t1 = (-lHalf[i] - lO[i]) / lD[i], t2 = (lHalf[i] - lO[i]) / lD[i];
                if (Math.Min(t1, t2) > lNear) { lNear = Math.Min(t1, t2); lAxis = i; }
                lFar = Math.Min(lFar, Math.Max(t1, t2));
            }
            if (lNear > lFar || lNear < 0) return false;
            float[] lNormal = new float[3];
            lNormal[lAxis] = -Math.Sign(lD[lAxis]);
            Vector3 lLocalPoint = o + d * lNear + center;
            pHit.point = transform.TransformPoint(lLocalPoint);
            pHit.normal = transform.TransformDirection(new Vector3(lNormal[0], lNormal[1], lNormal[2]));
            pHit.distance = Vector3.Distance(pRay.origin, pHit.point);
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        // Each triangle in world space, nearest one first.
        internal override bool Intersect(Ray pRay, out RaycastHit pHit)
        {
            pHit = new RaycastHit();
            pHit.distance = float.PositiveInfinity;
            int[] lTriangles = sharedMesh.triangles;
            for (int i = 0; i + 2 < lTriangles.Length; i += 3) {
                Vector3 a = transform.TransformPoint(sharedMesh.vertices[lTriangles[i]]);
                Vector3 b = transform.TransformPoint(sharedMesh.vertices[lTriangles[i + 1]]);
                Vector3 c = transform.TransformPoint(sharedMesh.vertices[lTriangles[i + 2]]);
                Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(pRay.direction, e2);
                float lDet = Vector3.Dot(e1, p);
                if (Math.Abs(lDet) < 1e-9f) continue;
                Vector3 s = pRay.origin - a, q = Vector3.Cross(s, e1);
                float u = Vector3.Dot(s, p) / lDet, v = Vector3.Dot(pRay.direction, q) / lDet, t = Vector3.Dot(e2, q) / lDet;
                if (u < 0 || v < 0 || u + v > 1 || t < 0 || t >= pHit.distance) continue;
                Vector3 n = Vector3.Cross(e1, e2).normalized;
                pHit.point = pRay.origin + pRay.direction * t;
                pHit.normal = Vector3.Dot(n, pRay.direction) > 0 ? -n : n;
                pHit.distance = t;
                pHit.triangleIndex = i / 3;
            }
            return !float.IsPositiveInfinity(pHit.distance);
        }
    }

    /// <summary>
    /// It keeps the base Intersect, so rays never meet a character controller here, while Unity's
    /// rays do hit them.
    /// </summary>
    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2;

        public CollisionFlags collisionFlags { get; private set; }
        public bool isGrounded { get { return (collisionFlags & CollisionFlags.Below) != 0; } }

        // The horizontal part of the move, then the vertical part, each stopped by the first collider a ray meets.
        public CollisionFlags Move(Vector3 motion)
        {
            collisionFlags = CollisionFlags.None;
            transform.position += Sweep(new Vector3(motion.x, 0, motion.z), radius, CollisionFlags.CollidedSides);
            transform.position += Sweep(new Vector3(0, motion.y, 0), height / 2, motion.y < 0 ? CollisionFlags.Below : CollisionFlags.CollidedAbove);
            return collisionFlags;
        }

        Vector3 Sweep(Vector3 pMove, float pExtent, CollisionFlags pFlag)
        {
            float lLength = pMove.magnitude;
            RaycastHit lHit;
            if (lLength == 0 || !Physics.Cast(new Ray(transform.position, pMove), out lHit, lLength + pExtent, ~0, transform)) {
                return pMove;
            }
            collisionFlags |= pFlag;
            return pMove / lLength * Math.Max(0, lHit.distance - pExtent);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1;
        public bool useGravity = true;
        Vector3 mForce;
        bool mKinematic;

        // A body made kinematic stops: its velocities are zeroed.
        public bool isKinematic
        {
            get { return mKinematic; }
            set { mKinematic = value; if (value) velocity = angularVelocity = Vector3.zero; }
        }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (mode == ForceMode.Impulse) velocity += force / mass;
            else mForce += force;
        }

        /// <summary>
        /// The torque becomes an instant change of angular velocity divided by mass, whereas Unity
        /// divides by the inertia tensor and applies it over the physics step.
        /// </summary>
        public void AddRelativeTorque(Vector3 torque) { angularVelocity += transform.TransformDirection(torque) / mass; }

        internal void Integrate(float pDeltaTime)
        {
            if (isKinematic || pDeltaTime <= 0 || !gameObject.live) { mForce = Vector3.zero; return; }
            velocity += mForce / mass * pDeltaTime + (useGravity ? Physics.gravity * pDeltaTime : Vector3.zero);
            mForce = Vector3.zero;
            transform.position += velocity * pDeltaTime;
            if (angularVelocity.sqrMagnitude > 0) {
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * pDeltaTime * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
            }
        }
    }
}

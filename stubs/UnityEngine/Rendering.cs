// Stand-in for the engine: rendering parts as plain state. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps materials, renderers, meshes, particles and animations as plain data that the scripts
    /// read and write, and nothing is drawn.
    /// </summary>
    public class Material : Object
    {
        public Color color = Color.white;
        Dictionary<string, Color> mColors = new Dictionary<string, Color>();

        /// <summary>
        /// Unity's string constructor takes shader source, while here the string is only the name.
        /// </summary>
        public Material(string pName) { name = pName; }
        public Material(Material source) { name = source.name; color = source.color; mColors = new Dictionary<string, Color>(source.mColors); }

        public void SetColor(string propertyName, Color value) { mColors[propertyName] = value; }
        public Color GetColor(string propertyName) { Color c; return mColors.TryGetValue(propertyName, out c) ? c : new Color(0, 0, 0, 0); }
    }

    public class Renderer : Component
    {
        // Host side: the materials as the scene gives them; material and materials are instanced on first access.
        public Material[] sharedMaterials = new Material[0];
        bool mInstanced;
        public bool castShadows = true;
        public bool receiveShadows = true;

        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { sharedMaterials = new Material[] { value }; mInstanced = false; }
        }

        public Material[] materials
        {
            get
            {
                if (!mInstanced) {
                    mInstanced = true;
                    Material[] lCopies = new Material[sharedMaterials.Length];
                    for (int i = 0; i < lCopies.Length; i++) {
                        if (sharedMaterials[i] != null) lCopies[i] = new Material(sharedMaterials[i]) { name = sharedMaterials[i].name + " (Instance)" };
                    }
                    sharedMaterials = lCopies;
                }
                return sharedMaterials;
            }
        }

        public Material material
        {
            get
            {
                if (sharedMaterials.Length == 0) sharedMaterial = new Material("Default-Diffuse");
                return materials[0];
            }
            set { sharedMaterial = value; mInstanced = true; }
        }

        internal override Component CloneFor(GameObject pOwner)
        {
            Renderer r = (Renderer)base.CloneFor(pOwner);
            r.mInstanced = false;
            return r;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        List<int[]> mSubMeshes = new List<int[]>();

        public int subMeshCount { get { return mSubMeshes.Count; } }

        // Every sub-mesh's triangles, one after another.
        public int[] triangles
        {
            get
            {
                List<int> lAll = new List<int>();
                foreach (int[] t in mSubMeshes) lAll.AddRange(t);
                return lAll.ToArray();
            }
        }

        public int[] GetTriangles(int submesh) { return mSubMeshes[submesh]; }

        /// <summary>
        /// Missing sub-meshes are added here, while Unity reports an index beyond subMeshCount as
        /// an error.
        /// </summary>
        public void SetTriangles(int[] pTriangles, int submesh)
        {
            while (mSubMeshes.Count <= submesh) mSubMeshes.Add(new int[0]);
            mSubMeshes[submesh] = pTriangles;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    /// <summary>
    /// Only Point exists here, while Unity also has Spot and Directional lights.
    /// </summary>
    public enum LightType { Point }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public float intensity = 1;
    }

    public class Projector : Behaviour { }

    public class Camera : Behaviour { }

    // The particles are set and got by the scripts; unless paused they age and move by their velocity.
    [RequireComponent(typeof(Renderer))]
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
            public float lifetime;
            public float startLifetime;
            public float size;
            public float randomValue;
        }

        List<Particle> mParticles = new List<Particle>();
        public bool isPaused { get; private set; }

        public void Pause() { isPaused = true; }

        public int GetParticles(Particle[] particles)
        {
            int n = System.Math.Min(particles.Length, mParticles.Count);
            mParticles.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            mParticles = new List<Particle>(particles);
            mParticles.RemoveRange(size, mParticles.Count - size);
        }

        internal override Component CloneFor(GameObject pOwner)
        {
            ParticleSystem p = (ParticleSystem)base.CloneFor(pOwner);
            p.mParticles = new List<Particle>(mParticles);
            return p;
        }

        /// <summary>
        /// No particles are ever emitted here, whereas Unity's system emits by its own settings.
        /// </summary>
        internal override void EngineStep(float pDeltaTime)
        {
            if (isPaused) return;
            for (int i = mParticles.Count - 1; i >= 0; i--) {
                Particle p = mParticles[i];
                p.lifetime -= pDeltaTime;
                p.position += p.velocity * pDeltaTime;
                if (p.lifetime <= 0) mParticles.RemoveAt(i);
                else mParticles[i] = p;
            }
        }
    }

    public class AnimationClip : Object
    {
        public float length;
        public AnimationClip(string pName, float pLength) { name = pName; length = pLength; }
    }

    public class AnimationState
    {
        public float speed = 1;
        public float time;
        internal float mLength;
        public float normalizedTime { get { return mLength > 0 ? time / mLength : 0; } set { time = value * mLength; } }
    }

    // One clip whose state plays forward or backward by its speed and stops at either end.
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        AnimationState mState;
        public bool isPlaying { get; private set; }

        public AnimationState this[string name]
        {
            get
            {
                if (mState == null) mState = new AnimationState { mLength = clip.length };
                return clip != null && clip.name == name ? mState : null;
            }
        }

        public bool Play() { isPlaying = this[clip.name] != null; return isPlaying; }
        public void Rewind() { this[clip.name].time = 0; }

        internal override Component CloneFor(GameObject pOwner)
        {
            Animation a = (Animation)base.CloneFor(pOwner);
            a.mState = null;
            return a;
        }

        internal override void EngineStep(float pDeltaTime)
        {
            if (!isPlaying) return;
            AnimationState s = this[clip.name];
            s.time = Mathf.Clamp(s.time + s.speed * pDeltaTime, 0, s.mLength);
            if ((s.speed > 0 && s.time >= s.mLength) || (s.speed < 0 && s.time <= 0)) isPlaying = false;
        }
    }
}

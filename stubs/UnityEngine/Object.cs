// Stand-in for the engine: objects, game objects, components, behaviours, messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the engine's objects, components and messages as plain state: destroyed objects
    /// compare equal to null, components live in a per-object list headed by the Transform,
    /// messages and coroutines are found and driven by reflection, and clones copy public fields.
    /// RequireComponent keeps one type here, while Unity's also has constructors for two and three
    /// types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type pType) { m_Type0 = pType; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public class Object
    {
        internal bool mDestroyed;
        public virtual string name { get; set; }

        // A destroyed object compares equal to null and tests false.
        public static bool operator ==(Object a, Object b)
        {
            bool lANull = (object)a == null || a.mDestroyed, lBNull = (object)b == null || b.mDestroyed;
            return lANull || lBNull ? lANull && lBNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        /// <summary>
        /// Only a GameObject can be cloned here, and a component throws on the cast, while Unity
        /// clones a component's whole object and returns the copied component.
        /// </summary>
        public static Object Instantiate(Object original) { return GameObject.Clone((GameObject)original, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return GameObject.Clone((GameObject)original, go => { go.transform.position = position; go.transform.rotation = rotation; });
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj != null) Application.sToDestroy.Add(obj);
        }

        /// <summary>
        /// Empty in this stub, whereas Unity keeps the target alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> sAll = new List<GameObject>();
        internal List<Component> mComponents = new List<Component>();
        bool mActive = true;

        public int layer;
        // Host side: a prefab and its children are an asset, not part of the scene; Instantiate copies it.
        public bool isPrefab;

        public GameObject() : this("New Game Object") { }
        public GameObject(string pName)
        {
            name = pName;
            Transform lTransform = new Transform();
            lTransform.gameObject = this;
            mComponents.Add(lTransform);
            sAll.Add(this);
        }

        public Transform transform { get { return (Transform)mComponents[0]; } }
        public GameObject gameObject { get { return this; } }

        internal bool inScene
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent) {
                    if (t.gameObject.isPrefab) return false;
                }
                return true;
            }
        }
        internal bool live { get { return mActive && !mDestroyed && inScene; } }

        public bool active
        {
            get { return mActive; }
            // Turning an object off sends no OnDisable here, unlike Unity.
            set
            {
                bool lWasLive = live;
                mActive = value;
                if (!lWasLive && live) {
                    foreach (Component c in mComponents.ToArray()) {
                        MonoBehaviour b = c as MonoBehaviour;
                        if (b != null && b.enabled) b.Send("OnEnable");
                    }
                }
            }
        }

        public void SetActiveRecursively(bool state)
        {
            active = state;
            foreach (Transform child in transform) child.gameObject.SetActiveRecursively(state);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type pType)
        {
            foreach (RequireComponent r in pType.GetCustomAttributes(typeof(RequireComponent), true)) {
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            }
            Component c = (Component)Activator.CreateInstance(pType);
            c.gameObject = this;
            mComponents.Add(c);
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && inScene) b.Awaken();
            return c;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component GetComponent(Type pType)
        {
            foreach (Component c in mComponents) {
                if (pType.IsInstanceOfType(c) && !c.mDestroyed) return c;
            }
            return null;
        }

        // Host side: finds a live object by name.
        public static GameObject Find(string pName)
        {
            return sAll.Find(g => g.name == pName && g.live);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        /// <summary>
        /// A message that no behaviour receives is silently dropped here, while Unity by default
        /// logs an error.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in mComponents.ToArray()) {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && !b.mDestroyed) b.Send(methodName, value);
            }
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        // Copies the object with its children and components; references inside the copy point at the copies.
        internal static GameObject Clone(GameObject pOriginal, Action<GameObject> pPlace)
        {
            Dictionary<Object, Object> lMap = new Dictionary<Object, Object>();
            GameObject lRoot = CloneTree(pOriginal, null, lMap);
            lRoot.name = pOriginal.name + "(Clone)";
            lRoot.isPrefab = false;
            if (pPlace != null) pPlace(lRoot);
            List<MonoBehaviour> lBehaviours = new List<MonoBehaviour>();
            foreach (Object o in lMap.Values) {
                MonoBehaviour b = o as MonoBehaviour;
                if (b != null) { b.Remap(lMap); lBehaviours.Add(b); }
            }
            foreach (MonoBehaviour b in lBehaviours) b.Awaken();
            return lRoot;
        }

        static GameObject CloneTree(GameObject pSource, Transform pParent, Dictionary<Object, Object> pMap)
        {
            GameObject lCopy = new GameObject(pSource.name);
            lCopy.layer = pSource.layer;
            lCopy.mActive = pSource.mActive;
            lCopy.isPrefab = pSource.isPrefab;
            pMap[pSource] = lCopy;
            pMap[pSource.transform] = lCopy.transform;
            lCopy.transform.CopyLocal(pSource.transform, pParent);
            foreach (Component c in pSource.mComponents) {
                if (c is Transform || c.mDestroyed) continue;
                Component lComp = c.CloneFor(lCopy);
                lCopy.mComponents.Add(lComp);
                pMap[c] = lComp;
            }
            foreach (Transform child in pSource.transform) CloneTree(child.gameObject, lCopy.transform, pMap);
            return lCopy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
        public void SendMessageUpwards(string methodName)
        {
            for (Transform t = transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName);
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public GUIText guiText { get { return GetComponent<GUIText>(); } }
        public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

        internal virtual Component CloneFor(GameObject pOwner)
        {
            Component c = (Component)MemberwiseClone();
            c.gameObject = pOwner;
            return c;
        }

        // Called once a frame for the engine's own components (physics, animation, particles, audio).
        internal virtual void EngineStep(float pDeltaTime) { }
    }

    public class Behaviour : Component
    {
        bool mEnabled = true;
        public bool enabled
        {
            get { return mEnabled; }
            // Disabling sends no OnDisable here, unlike Unity.
            set
            {
                bool lWas = mEnabled;
                mEnabled = value;
                MonoBehaviour b = this as MonoBehaviour;
                if (!lWas && value && b != null && gameObject.live) b.Send("OnEnable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mStarted;

        // A new behaviour wakes at once, and is enabled when its object is live.
        internal void Awaken()
        {
            Send("Awake");
            if (enabled && gameObject.live) Send("OnEnable");
        }
        static Dictionary<string, MethodInfo> sMessages = new Dictionary<string, MethodInfo>();

        // Found by name on the most derived class first, private ones included, with or without their one parameter.
        internal void Send(string pName, object pArg = null)
        {
            string lKey = GetType().FullName + "." + pName;
            MethodInfo lMethod;
            if (!sMessages.TryGetValue(lKey, out lMethod)) {
                for (Type t = GetType(); t != typeof(MonoBehaviour) && lMethod == null; t = t.BaseType) {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if (m.Name == pName && m.GetParameters().Length <= 1) { lMethod = m; break; }
                    }
                }
                sMessages[lKey] = lMethod;
            }
            if (lMethod == null) return;
            try {
                lMethod.Invoke(this, lMethod.GetParameters().Length == 1 ? new object[] { pArg } : null);
            }
            catch (TargetInvocationException e) {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(this, routine);
            c.Advance();
            if (!c.done) Application.sCoroutines.Add(c);
            return c;
        }

        internal override Component CloneFor(GameObject pOwner)
        {
            MonoBehaviour b = (MonoBehaviour)Activator.CreateInstance(GetType());
            b.gameObject = pOwner;
            b.enabled = enabled;
            // Field values are copied as references, so arrays and lists stay shared with the
            // original, and only lists of objects are rebuilt by Remap, while Unity gives each
            // copy its own arrays and lists.
            foreach (FieldInfo f in SerializedFields(GetType())) f.SetValue(b, f.GetValue(this));
            return b;
        }

        // Fields copied by Instantiate point at the copies when they named a part of the copied hierarchy.
        internal void Remap(Dictionary<Object, Object> pMap)
        {
            foreach (FieldInfo f in SerializedFields(GetType())) {
                Object o = f.GetValue(this) as Object;
                Object lCopy;
                if ((object)o != null && pMap.TryGetValue(o, out lCopy)) f.SetValue(this, lCopy);
                IList lList = f.GetValue(this) as IList;
                if (lList != null && f.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0])) {
                    IList lNew = (IList)Activator.CreateInstance(f.FieldType);
                    foreach (object e in lList) lNew.Add(e is Object && pMap.ContainsKey((Object)e) ? pMap[(Object)e] : e);
                    f.SetValue(this, lNew);
                }
            }
        }

        /// <summary>
        /// Every public instance field counts here, while Unity also serializes SerializeField
        /// private fields and skips NonSerialized public ones.
        /// </summary>
        static IEnumerable<FieldInfo> SerializedFields(Type pType)
        {
            for (Type t = pType; t != typeof(MonoBehaviour); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) yield return f;
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour mOwner;
        IEnumerator mRoutine;
        object mWait;
        float mResumeAt;
        int mYieldFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour pOwner, IEnumerator pRoutine) { mOwner = pOwner; mRoutine = pRoutine; }

        internal bool ready
        {
            // A disabled owner holds the coroutine back here, whereas Unity keeps a disabled
            // behaviour's coroutines running.
            get
            {
                if (mYieldFrame >= Time.frameCount || mOwner == null || !mOwner.enabled || !mOwner.gameObject.live) return false;
                if (mWait is WaitForSeconds) return Time.time >= mResumeAt;
                if (mWait is Coroutine) return ((Coroutine)mWait).done;
                if (mWait is AsyncOperation) return ((AsyncOperation)mWait).isDone;
                return true;
            }
        }

        internal void Advance()
        {
            if (!mRoutine.MoveNext()) { done = true; return; }
            mWait = mRoutine.Current;
            mYieldFrame = Time.frameCount;
            if (mWait is WaitForSeconds) mResumeAt = Time.time + ((WaitForSeconds)mWait).mSeconds;
        }
    }

    public class WaitForSeconds
    {
        internal float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }
}

// Stand-in for the engine: the application and the frame the host steps, time, input, screen, quality,
// preferences kept in memory, the console and gizmos (nothing drawn). No scene is built: a level load is
// recorded, and the live behaviours are told of it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        internal static List<Coroutine> sCoroutines = new List<Coroutine>();
        internal static List<Object> sToDestroy = new List<Object>();
        static Dictionary<string, float> sStreamProgress = new Dictionary<string, float>();
        static int sPendingLevel;
        static string sPendingName;
        static AsyncOperation sPendingOperation;

        // Set by the host: the build's scene names, in build order.
        public static string[] levelNames;
        public static int levelCount { get { return levelNames.Length; } }
        /// <summary>
        /// Both are fixed to false in this stub; Unity reports the real platform.
        /// </summary>
        public static bool isWebPlayer { get { return false; } }
        public static bool isEditor { get { return false; } }
        // Read by the host: the last scene loaded and whether Quit was asked.
        public static int loadedLevel { get; private set; }
        public static string loadedLevelName { get; private set; }
        public static bool hasQuit { get; private set; }

        static Application() { Reset(); }

        // Host side: a new, empty world.
        public static void Reset()
        {
            foreach (GameObject go in GameObject.sAll) {
                go.mDestroyed = true;
                foreach (Component c in go.mComponents) c.mDestroyed = true;
            }
            GameObject.sAll.Clear();
            sCoroutines.Clear();
            sToDestroy.Clear();
            sStreamProgress.Clear();
            sPendingLevel = -1;
            sPendingName = null;
            sPendingOperation = null;
            levelNames = new string[] { "Main" };
            loadedLevel = -1;
            loadedLevelName = null;
            hasQuit = false;
            Time.time = Time.deltaTime = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Screen.lockCursor = false;
            Screen.showCursor = true;
            QualitySettings.SetQualityLevel(3, true);
            GUILayout.shown.Clear();
            GUILayout.EndPass();
        }

        // Host side: one frame of pDeltaTime seconds, before timeScale.
        public static void Step(float pDeltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = pDeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour b in Behaviours(false)) {
                b.mStarted = true;
                b.Send("Start");
            }
            if (Time.deltaTime > 0) {
                // FixedUpdate and rigidbody integration run once per Step with the frame's
                // deltaTime, whatever fixedDeltaTime holds; Unity runs FixedUpdate zero or more
                // times a frame in fixedDeltaTime slices.
                foreach (MonoBehaviour b in Behaviours(true)) b.Send("FixedUpdate");
                foreach (GameObject go in GameObject.sAll.ToArray()) {
                    Rigidbody r = go.GetComponent<Rigidbody>();
                    if (r != null) r.Integrate(Time.deltaTime);
                }
            }
            foreach (MonoBehaviour b in Behaviours(true)) b.Send("Update");
            foreach (GameObject go in GameObject.sAll.ToArray()) {
                if (go.live) foreach (Component c in go.mComponents.ToArray()) c.EngineStep(Time.deltaTime);
            }
            for (int i = 0; i < sCoroutines.Count; i++) {
                if (!sCoroutines[i].done && sCoroutines[i].ready) sCoroutines[i].Advance();
            }
            sCoroutines.RemoveAll(c => c.done || c.mOwner == null);
            GUILayout.BeginPass();
            foreach (MonoBehaviour b in Behaviours(true)) b.Send("OnGUI");
            GUILayout.EndPass();
            while (sToDestroy.Count > 0) {
                Object o = sToDestroy[0];
                sToDestroy.RemoveAt(0);
                DestroyNow(o);
            }
            if (sPendingLevel != -1 || sPendingName != null) {
                // No objects are destroyed on a load here, unlike Unity, which clears the old
                // scene's objects.
                loadedLevel = sPendingLevel;
                loadedLevelName = sPendingName;
                sPendingLevel = -1;
                sPendingName = null;
                if (sPendingOperation != null) sPendingOperation.isDone = true;
                sPendingOperation = null;
                foreach (MonoBehaviour b in Behaviours(true)) b.Send("OnLevelWasLoaded", loadedLevel);
            }
            Input.EndFrame();
        }

        // Enabled behaviours of live objects: those already started, or those still to start.
        static List<MonoBehaviour> Behaviours(bool pStarted)
        {
            List<MonoBehaviour> lList = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.sAll.ToArray()) {
                if (!go.live) continue;
                foreach (Component c in go.mComponents) {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null && b.enabled && !b.mDestroyed && b.mStarted == pStarted) lList.Add(b);
                }
            }
            return lList;
        }

        static void DestroyNow(Object pObject)
        {
            if (pObject.mDestroyed) return;
            GameObject go = pObject as GameObject;
            if (go != null) {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                go.transform.parent = null;
                foreach (Component c in go.mComponents.ToArray()) DestroyNow(c);
                GameObject.sAll.Remove(go);
            } else {
                MonoBehaviour b = pObject as MonoBehaviour;
                if (b != null) b.Send("OnDestroy");
            }
            pObject.mDestroyed = true;
        }

        // A scene loaded by index reports its name, one loaded by name its index.
        public static void LoadLevel(int index)
        {
            sPendingLevel = index;
            sPendingName = index < levelNames.Length ? levelNames[index] : null;
        }

        public static void LoadLevel(string name)
        {
            sPendingName = name;
            sPendingLevel = Array.IndexOf(levelNames, name);
        }

        public static AsyncOperation LoadLevelAsync(int index)
        {
            LoadLevel(index);
            return sPendingOperation = new AsyncOperation();
        }

        // Host side: how much of a scene, by index or name, has streamed; fully streamed unless set.
        public static void SetStreamProgress(object pLevel, float pProgress) { sStreamProgress[pLevel.ToString()] = pProgress; }

        static float Progress(object pLevel)
        {
            float p;
            return sStreamProgress.TryGetValue(pLevel.ToString(), out p) ? p : 1;
        }

        public static float GetStreamProgressForLevel(int levelIndex) { return Progress(levelIndex); }
        public static float GetStreamProgressForLevel(string levelName) { return Progress(levelName); }
        public static bool CanStreamedLevelBeLoaded(int levelIndex) { return Progress(levelIndex) >= 1; }

        /// <summary>
        /// This only sets hasQuit and frames keep stepping, whereas a built Unity player closes.
        /// </summary>
        public static void Quit() { hasQuit = true; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { Space, E, Escape, F1, F12 }

    public static class Input
    {
        static HashSet<KeyCode> sKeys = new HashSet<KeyCode>(), sKeysBefore = new HashSet<KeyCode>();
        static bool[] sButtons = new bool[3], sButtonsBefore = new bool[3];
        static Dictionary<string, float> sAxes = new Dictionary<string, float>();

        // Host side: what is held now. Down and up are this frame's changes.
        public static void SetKey(KeyCode pKey, bool pHeld) { if (pHeld) sKeys.Add(pKey); else sKeys.Remove(pKey); }
        public static void SetMouseButton(int pButton, bool pHeld) { sButtons[pButton] = pHeld; }
        public static void SetAxis(string pAxis, float pValue) { sAxes[pAxis] = pValue; }

        internal static void EndFrame()
        {
            sKeysBefore = new HashSet<KeyCode>(sKeys);
            sButtonsBefore = (bool[])sButtons.Clone();
        }

        internal static void Reset()
        {
            sKeys.Clear();
            sAxes.Clear();
            sButtons = new bool[3];
            EndFrame();
        }

        public static bool GetKey(KeyCode key) { return sKeys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return sKeys.Contains(key) && !sKeysBefore.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return sButtons[button] && !sButtonsBefore[button]; }
        public static bool GetMouseButtonUp(int button) { return !sButtons[button] && sButtonsBefore[button]; }

        // Fire1 and Fire2 follow the left and right mouse buttons, as the default input settings bind them.
        public static float GetAxis(string axisName)
        {
            if ((axisName == "Fire1" && sButtons[0]) || (axisName == "Fire2" && sButtons[1])) return 1;
            float v;
            // The set value is returned at once with no smoothing, while Unity's keyboard axes
            // ramp toward it.
            return sAxes.TryGetValue(axisName, out v) ? v : 0;
        }
    }

    public static class Screen
    {
        public static bool lockCursor;
        public static bool showCursor = true;
        public static int width = 1024;
        public static int height = 768;
    }

    public static class QualitySettings
    {
        static int sLevel;
        public static string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int GetQualityLevel() { return sLevel; }
        /// <summary>
        /// applyExpensiveChanges is ignored; only the index is stored.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { sLevel = index; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> sPrefs = new Dictionary<string, object>();
        public static bool HasKey(string key) { return sPrefs.ContainsKey(key); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return sPrefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key, float defaultValue) { object v; return sPrefs.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static void SetInt(string key, int value) { sPrefs[key] = value; }
        public static void SetFloat(string key, float value) { sPrefs[key] = value; }
        public static void DeleteAll() { sPrefs.Clear(); }
        /// <summary>
        /// Save does nothing, so no preference outlives the process, while Unity writes prefs to
        /// disk.
        /// </summary>
        public static void Save() { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }

    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}

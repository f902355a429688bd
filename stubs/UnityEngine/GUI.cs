// Stand-in for the engine: GUI elements as plain state. GUILayout records what each OnGUI pass shows, and
// the host clicks a button or grid entry by its text, or sets the toggle or slider that follows a label.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIText : Behaviour
    {
        public string text = "";
        Material mMaterial;
        public Material material { get { return mMaterial ?? (mMaterial = new Material("Font Material")); } set { mMaterial = value; } }

        internal override Component CloneFor(GameObject pOwner)
        {
            GUIText g = (GUIText)base.CloneFor(pOwner);
            g.mMaterial = mMaterial == null ? null : new Material(mMaterial);
            return g;
        }
    }

    public class GUITexture : Behaviour
    {
        public Color color = Color.white;
    }

    public class GUIStyle { }

    public class GUILayoutOption { }

    public static class GUILayout
    {
        // Host side: the texts of the last OnGUI pass, the click and the values waiting for the next one.
        public static List<string> shown = new List<string>();
        static string sClick;
        static Dictionary<string, object> sValues = new Dictionary<string, object>();
        static string sLastLabel;

        public static void Click(string pText) { sClick = pText; }
        public static void Set(string pLabel, object pValue) { sValues[pLabel] = pValue; }

        internal static void BeginPass() { shown.Clear(); sLastLabel = null; }
        internal static void EndPass() { sClick = null; sValues.Clear(); }

        static T ValueAfterLabel<T>(T pCurrent)
        {
            object v;
            return sLastLabel != null && sValues.TryGetValue(sLastLabel, out v) ? (T)v : pCurrent;
        }

        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginVertical(string style) { }
        public static void EndVertical() { }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        public static void Space(float pixels) { }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }

        public static void Label(string text, params GUILayoutOption[] options) { shown.Add(text); sLastLabel = text; }

        public static bool Button(string text)
        {
            shown.Add(text);
            return sClick == text;
        }

        public static int SelectionGrid(int selected, string[] texts, int xCount)
        {
            shown.AddRange(texts);
            int i = System.Array.IndexOf(texts, sClick);
            return i >= 0 ? i : selected;
        }

        public static bool Toggle(bool value, string text) { return ValueAfterLabel(value); }

        public static float HorizontalSlider(float value, float leftValue, float rightValue)
        {
            return Mathf.Clamp(ValueAfterLabel(value), leftValue, rightValue);
        }
    }
}

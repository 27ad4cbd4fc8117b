// Stand-ins for the phone's side: the Java bridge (AndroidJavaObject, AndroidJavaClass) and the
// UnityAndroidExtras plugin for toasts and dialogs. No Java runs: each call logs what Android
// would receive; a static field reads as its own name, an object result is a new stand-in
// object, and other results are empty.
using System;
using System.Linq;
using UnityEngine;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string label;

        public AndroidJavaObject(string className, params object[] args) : this(className, true) => Log("new " + className, args);
        /// <summary>A Java class, or an object that a call returned: nothing is created on Android.</summary>
        protected AndroidJavaObject(string label, bool quiet) { this.label = label; }

        static string Text(object a) => a is AndroidJavaObject o ? o.label : a is Array b ? a.GetType().GetElementType().Name + "[" + b.Length + "]" : a?.ToString() ?? "null";
        static void Log(string call, object[] args) => Debug.Log("Android: " + call + "(" + string.Join(", ", args.Select(Text)) + ")");

        T Result<T>(string name)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(label + "." + name, true);
            return default;
        }

        public void Call(string methodName, params object[] args) => Log(label + "." + methodName, args);
        public T Call<T>(string methodName, params object[] args) { Log(label + "." + methodName, args); return Result<T>(methodName + "()"); }
        public T CallStatic<T>(string methodName, params object[] args) { Log(label + "." + methodName, args); return Result<T>(methodName + "()"); }
        public T GetStatic<T>(string fieldName) => typeof(T) == typeof(string) ? (T)(object)(label + "." + fieldName) : Result<T>(fieldName);
        public void Dispose() => Debug.Log("Android: release " + label);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}

/// <summary>The plugin's toasts and dialogs, logged; PressAlertButton is the host's hand on the
/// open dialog.</summary>
public class UnityAndroidExtras
{
    public static readonly UnityAndroidExtras instance = new UnityAndroidExtras();
    public static event Action onAlertViewButtonClicked, onAlertViewNegativeButtonClicked;
    static bool dialogOpen, hasCancel;

    public void Init() { }
    public void makeToast(string text, int duration) => Debug.Log("Toast: " + text);
    public void alert(string text, string ok) => Open(text, "[" + ok + "]", false);
    public void alert(string text, string ok, string cancel) => Open(text, "[" + ok + "] [" + cancel + "]", true);

    static void Open(string text, string buttons, bool cancel)
    {
        dialogOpen = true;
        hasCancel = cancel;
        Debug.Log("Dialog: " + text + " " + buttons);
    }

    /// <summary>Host side: presses the open dialog's positive or negative button.</summary>
    public static bool PressAlertButton(bool positive)
    {
        if (!dialogOpen || (!positive && !hasCancel)) return false;
        dialogOpen = false;
        (positive ? onAlertViewButtonClicked : onAlertViewNegativeButtonClicked)?.Invoke();
        return true;
    }
}

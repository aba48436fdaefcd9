// Stand-in of Unity's Android bridge (AndroidJavaObject, AndroidJavaClass) for running the app's
// scripts off-engine. Instead of Java, calls reach a few plain stand-in classes: the Unity player
// activity, intents, URIs, the package manager, toasts and alert dialogs. StandIn.Phone records
// what the app asked the phone to do. As on a phone, a runnable given to runOnUiThread runs later, on
// the UI thread (here after the frame), and a disposed reference is released: it stands for null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal string className;
        internal JavaObject instance; // null for a class, or a null Java reference

        private protected AndroidJavaObject() { }

        /// <summary>
        /// Only the constructors in Java.New exist here. Android's others, such as an Intent built
        /// from a Context and a class, throw NoSuchMethodError in this stub.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = Java.CheckClass(className);
            instance = Java.New(this.className, Java.Unwrap(args));
        }

        internal static AndroidJavaObject Wrap(JavaObject obj)
        {
            return obj == null ? null : new AndroidJavaObject { className = obj.Class, instance = obj };
        }

        public void Call(string methodName, params object[] args)
        {
            Java.Invoke(className, instance, methodName, Java.Unwrap(args));
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Java.Convert<T>(Java.Invoke(className, instance, methodName, Java.Unwrap(args)));
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Java.Convert<T>(Java.Invoke(className, null, methodName, Java.Unwrap(args)));
        }

        public T GetStatic<T>(string fieldName)
        {
            return Java.Convert<T>(Java.GetStatic(className, fieldName));
        }

        public void Dispose() { instance = null; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            this.className = Java.CheckClass(className);
        }
    }

    /// <summary>A stand-in Java object: its class name and its fields.</summary>
    internal sealed class JavaObject
    {
        internal readonly string Class;
        readonly Dictionary<string, object> fields = new Dictionary<string, object>();
        internal JavaObject(string cls) { Class = cls; }
        internal object this[string field]
        {
            get { return fields.TryGetValue(field, out object v) ? v : null; }
            set { fields[field] = value; }
        }
    }

    /// <summary>The stand-in Java classes, resolved by class and method name.</summary>
    internal static class Java
    {
        const string UnityPlayer = "com.unity3d.player.UnityPlayer";
        const string Activity = "com.unity3d.player.UnityPlayerActivity";
        const string PackageManager = "android.app.ApplicationPackageManager";
        const string Intent = "android.content.Intent";
        const string Uri = "android.net.Uri";
        const string ComponentName = "android.content.ComponentName";
        const string Toast = "android.widget.Toast";
        const string Builder = "android.app.AlertDialog$Builder";
        const string Dialog = "android.app.AlertDialog";

        /// <summary>
        /// Only these nine classes exist, and any other name throws ClassNotFoundException. A
        /// device resolves any class on the app's classpath.
        /// </summary>
        static readonly HashSet<string> classes = new HashSet<string> { UnityPlayer, Activity, PackageManager, Intent, Uri, ComponentName, Toast, Builder, Dialog };

        internal static string CheckClass(string name)
        {
            string cls = (name ?? "").Replace('/', '.');
            if (!classes.Contains(cls)) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + name);
            return cls;
        }

        internal static object[] Unwrap(object[] args)
        {
            if (args == null) return Array.Empty<object>();
            var result = new object[args.Length];
            for (int i = 0; i < args.Length; i++) result[i] = args[i] is AndroidJavaObject o ? o.instance : args[i];
            return result;
        }

        internal static T Convert<T>(object value)
        {
            if (value == null) return default(T);
            if (value is JavaObject j)
            {
                if (typeof(T) == typeof(string)) return (T)(object)Describe(j);
                return (T)(object)AndroidJavaObject.Wrap(j);
            }
            if (value is T t) return t;
            return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        internal static JavaObject New(string cls, object[] a)
        {
            switch (cls)
            {
                case Intent when a.Length == 0:
                    return NewIntent(null, null);
                case Intent when a.Length == 1 && a[0] is string action:
                    return NewIntent(action, null);
                case Intent when a.Length == 2 && a[0] is string action && IsA(a[1], Uri):
                    return NewIntent(action, (JavaObject)a[1]);
                case ComponentName when a.Length == 2 && a[0] is string pkg && a[1] is string name:
                    var component = new JavaObject(ComponentName);
                    component["package"] = pkg;
                    component["class"] = name;
                    return component;
                // The Builder accepts only the player activity, where Android takes any Context.
                case Builder when a.Length == 1 && IsA(a[0], Activity):
                    return new JavaObject(Builder);
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: no constructor of " + cls + " takes " + a.Length + " argument(s) of those types");
        }

        internal static object GetStatic(string cls, string field)
        {
            // Only these three static fields exist. Any other throws NoSuchFieldError, even ones
            // Android defines, such as Toast.LENGTH_SHORT.
            switch (cls + "." + field)
            {
                case UnityPlayer + ".currentActivity": return StandIn.Phone.Activity;
                case Intent + ".FLAG_ACTIVITY_NEW_TASK": return 0x10000000;
                case Toast + ".LENGTH_LONG": return 1;
            }
            throw new AndroidJavaException("java.lang.NoSuchFieldError: no static field with name='" + field + "' in class " + cls);
        }

        /// <summary>self null: a static call.</summary>
        internal static object Invoke(string cls, JavaObject self, string method, object[] a)
        {
            string key = (self == null ? "static " : "") + (self?.Class ?? cls) + "." + method;
            switch (key)
            {
                // --- the Unity player activity ---
                case Activity + ".getIntent": return StandIn.Phone.LaunchIntent();
                case Activity + ".getPackageManager": return StandIn.Phone.PackageManager;
                case Activity + ".startActivity": StartActivity(Arg<JavaObject>(a, 0)); return null;
                case Activity + ".runOnUiThread": StandIn.Phone.uiThread.Add(Arg<AndroidJavaRunnable>(a, 0)); return null;
                // This stub always returns true and ignores its argument. Android returns false
                // when the task was not moved, for example when the argument is false and the
                // activity is not the task's root.
                case Activity + ".moveTaskToBack":
                    StandIn.Phone.InBackground = true;
                    Debug.Log("moveTaskToBack: the app went to the background");
                    return true;
                // --- package manager ---
                case PackageManager + ".getLaunchIntentForPackage":
                    string pkg = Arg<string>(a, 0);
                    if (pkg == null || !StandIn.Phone.IsInstalled(pkg)) return null;
                    var launch = NewIntent("android.intent.action.MAIN", null);
                    launch["component"] = New(ComponentName, new object[] { pkg, pkg + ".MainActivity" });
                    return launch;
                // --- intents ---
                case Intent + ".setComponent": self["component"] = Arg<JavaObject>(a, 0); return self;
                case Intent + ".addFlags": self["flags"] = (int)self["flags"] | Arg<int>(a, 0); return self;
                case Intent + ".setFlags": self["flags"] = Arg<int>(a, 0); return self;
                case Intent + ".addCategory": ((List<string>)self["categories"]).Add(Arg<string>(a, 0)); return self;
                case Intent + ".getData": return self["data"];
                case Intent + ".getStringExtra":
                    return ((Dictionary<string, string>)self["extras"]).TryGetValue(Arg<string>(a, 0) ?? "", out string extra) ? extra : null;
                case Intent + ".toString": return Describe(self);
                // --- URIs and components ---
                case "static " + Uri + ".parse":
                    var uri = new JavaObject(Uri);
                    uri["text"] = Arg<string>(a, 0) ?? throw new AndroidJavaException("java.lang.NullPointerException: uriString");
                    return uri;
                case Uri + ".toString": return self["text"];
                // --- toasts ---
                case "static " + Toast + ".makeText":
                    // The duration argument is ignored. Any text value becomes a string, so an int
                    // prints as digits where Android's makeText treats it as a string resource id.
                    if (a.Length == 0 || a[0] == null) throw new AndroidJavaException("java.lang.NullPointerException: makeText needs a Context");
                    var toast = new JavaObject(Toast);
                    toast["text"] = System.Convert.ToString(a.Length > 1 ? a[1] : null, CultureInfo.InvariantCulture);
                    return toast;
                case Toast + ".show":
                    StandIn.Phone.toasts.Add((string)self["text"]);
                    Debug.Log("Toast: " + self["text"]);
                    return null;
                // --- alert dialogs ---
                case Builder + ".setTitle": self["title"] = Arg<string>(a, 0); return self;
                case Builder + ".setMessage": self["message"] = Arg<string>(a, 0); return self;
                case Builder + ".setCancelable": self["cancelable"] = Arg<bool>(a, 0); return self;
                // Only the button text is kept. The click listener Android would call is dropped,
                // and nothing here ever clicks.
                case Builder + ".setPositiveButton": self["positive"] = Arg<string>(a, 0); return self;
                // Only title and message are copied, so cancelable and the positive button have no
                // effect on the dialog.
                case Builder + ".create":
                    var dialog = new JavaObject(Dialog);
                    dialog["title"] = self["title"];
                    dialog["message"] = self["message"];
                    return dialog;
                case Dialog + ".show":
                    string shown = self["title"] + " - " + self["message"];
                    StandIn.Phone.dialogs.Add(shown);
                    Debug.Log("AlertDialog: " + shown);
                    return null;
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: no " + (self == null ? "static" : "non-static")
                + " method with name='" + method + "' in class " + (self?.Class ?? cls));
        }

        internal static JavaObject NewIntent(string action, JavaObject data)
        {
            var intent = new JavaObject(Intent);
            intent["action"] = action;
            intent["data"] = data;
            intent["flags"] = 0;
            intent["categories"] = new List<string>();
            intent["extras"] = new Dictionary<string, string>();
            return intent;
        }

        static void StartActivity(JavaObject intent)
        {
            if (intent == null || intent.Class != Intent) throw new AndroidJavaException("java.lang.NullPointerException: startActivity needs an Intent");
            var component = (JavaObject)intent["component"];
            // Only an explicit component is checked against STANDIN_APPS. An intent without one is
            // always accepted, where Android throws ActivityNotFoundException when no activity
            // handles it.
            if (component != null && !StandIn.Phone.IsInstalled((string)component["package"]))
                throw new AndroidJavaException("android.content.ActivityNotFoundException: Unable to find explicit activity class {"
                    + component["package"] + "/" + component["class"] + "}; have you declared this activity in your AndroidManifest.xml?");
            string description = Describe(intent);
            StandIn.Phone.startedIntents.Add(description);
            Debug.Log("startActivity: " + description);
        }

        /// <summary>Like Android's Intent.toString(): Intent { act=.. cat=[..] dat=.. flg=0x.. cmp=pkg/cls }.</summary>
        static string Describe(JavaObject o)
        {
            if (o.Class == Uri) return (string)o["text"];
            if (o.Class != Intent) return o.Class + "@" + o.GetHashCode().ToString("x", CultureInfo.InvariantCulture);
            var s = new StringBuilder("Intent {");
            if (o["action"] != null) s.Append(" act=").Append(o["action"]);
            var categories = (List<string>)o["categories"];
            if (categories.Count > 0) s.Append(" cat=[").Append(string.Join(",", categories)).Append(']');
            if (o["data"] != null) s.Append(" dat=").Append(((JavaObject)o["data"])["text"]);
            if ((int)o["flags"] != 0) s.Append(" flg=0x").Append(((int)o["flags"]).ToString("x", CultureInfo.InvariantCulture));
            // Android shortens a class that begins with its package, as in pkg/.MainActivity,
            // while this stub prints the class whole.
            if (o["component"] is JavaObject c) s.Append(" cmp=").Append(c["package"]).Append('/').Append(c["class"]);
            if (((Dictionary<string, string>)o["extras"]).Count > 0) s.Append(" (has extras)");
            return s.Append(" }").ToString();
        }

        static bool IsA(object arg, string cls) { return arg is JavaObject j && j.Class == cls; }

        static T Arg<T>(object[] a, int i)
        {
            if (i >= a.Length) throw new AndroidJavaException("java.lang.NoSuchMethodError: missing argument " + i);
            if (a[i] == null) return default(T);
            if (a[i] is T t) return t;
            throw new AndroidJavaException("java.lang.NoSuchMethodError: argument " + i + " is a " + a[i].GetType().Name + ", not a " + typeof(T).Name);
        }
    }
}

namespace StandIn
{
    /// <summary>The phone around the app, for the host and tests: what the app asked of Android.</summary>
    public static class Phone
    {
        internal static readonly List<string> startedIntents = new List<string>();
        internal static readonly List<string> toasts = new List<string>();
        internal static readonly List<string> dialogs = new List<string>();
        internal static readonly List<AndroidJavaRunnable> uiThread = new List<AndroidJavaRunnable>();
        static JavaObject launchIntent;
        static string launchSettings;

        internal static readonly JavaObject Activity = new JavaObject("com.unity3d.player.UnityPlayerActivity");
        internal static readonly JavaObject PackageManager = new JavaObject("android.app.ApplicationPackageManager");

        /// <summary>Descriptions of the intents started, as logged after "startActivity: ".</summary>
        public static IReadOnlyList<string> StartedIntents { get { return startedIntents; } }
        /// <summary>Texts of the toasts shown.</summary>
        public static IReadOnlyList<string> Toasts { get { return toasts; } }
        /// <summary>"title - message" of the alert dialogs shown.</summary>
        public static IReadOnlyList<string> Dialogs { get { return dialogs; } }
        /// <summary>Set by moveTaskToBack.</summary>
        public static bool InBackground { get; set; }

        /// <summary>
        /// Clears the records and stops the microphones; the launch intent is read again from the settings.
        /// </summary>
        public static void Reset()
        {
            Microphone.EndAll();
            startedIntents.Clear();
            toasts.Clear();
            dialogs.Clear();
            uiThread.Clear();
            InBackground = false;
            launchIntent = null;
        }

        /// <summary>
        /// Data: STANDIN_INTENT as a Uri (when set); string extra "screen": STANDIN_INTENT_SCREEN. The
        /// same object each time, made anew after Reset() or when those settings change.
        /// </summary>
        internal static JavaObject LaunchIntent()
        {
            string data = Settings.Get("STANDIN_INTENT", "");
            string screen = Settings.Get("STANDIN_INTENT_SCREEN", "");
            if (launchIntent != null && launchSettings == data + "\n" + screen) return launchIntent;
            launchSettings = data + "\n" + screen;
            JavaObject uri = null;
            if (!string.IsNullOrEmpty(data))
                uri = (JavaObject)Java.Invoke("android.net.Uri", null, "parse", new object[] { data });
            launchIntent = Java.NewIntent(uri != null ? "android.intent.action.VIEW" : "android.intent.action.MAIN", uri);
            if (!string.IsNullOrEmpty(screen)) ((Dictionary<string, string>)launchIntent["extras"])["screen"] = screen;
            return launchIntent;
        }

        /// <summary>Runs the runnables posted to the UI thread; an exception in one is logged.</summary>
        internal static void RunUiThread()
        {
            var posted = uiThread.ToArray();
            uiThread.Clear();
            foreach (AndroidJavaRunnable run in posted)
                try { run?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Installed packages: the setting STANDIN_APPS, ';'-separated.</summary>
        internal static bool IsInstalled(string package)
        {
            string apps = Settings.Get("STANDIN_APPS", "");
            return Array.IndexOf(apps.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries), package) >= 0;
        }
    }
}

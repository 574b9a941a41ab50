// Stand-in for the Unity engine's Java bridge (not Unity, not Android): AndroidJavaClass and
// AndroidJavaObject answer the calls the game makes from a small device state the host sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public readonly string className;
        public readonly object[] args;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            this.args = args;
        }

        public T Call<T>(string methodName, params object[] args) => (T)AndroidDevice.Call(this, methodName, args);
        public void Call(string methodName, params object[] args) => AndroidDevice.Call(this, methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => (T)AndroidDevice.Call(this, methodName, args);
        public void CallStatic(string methodName, params object[] args) => AndroidDevice.Call(this, methodName, args);
        public T GetStatic<T>(string fieldName) => (T)AndroidDevice.Call(this, fieldName, null);
        /// <summary>
        /// Dispose does nothing in this stub, while Unity's releases the Java reference the object
        /// holds.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>The device behind the bridge: one app, its permissions and the permission dialog.</summary>
    public static class AndroidDevice
    {
        public static string PackageName = "com.example.cargame";
        public static readonly HashSet<string> Granted = new HashSet<string>();
        private static readonly HashSet<string> denied = new HashSet<string>();
        /// <summary>Permissions refused with "don't ask again": requests are refused at once.</summary>
        public static readonly HashSet<string> NeverAsk = new HashSet<string>();
        /// <summary>The permission whose dialog is open, or null.</summary>
        public static string Dialog { get; private set; }
        /// <summary>Activities the app started, as "action data".</summary>
        public static readonly List<string> Started = new List<string>();
        /// <summary>The activity's onRequestPermissionsResult: permission and whether it was granted.</summary>
        public static event Action<string, bool> PermissionResult;

        public static void Reset()
        {
            Granted.Clear();
            denied.Clear();
            NeverAsk.Clear();
            Started.Clear();
            Dialog = null;
            PermissionResult = null;
        }

        /// <summary>The user's answer to the open dialog.</summary>
        public static void Answer(bool allow, bool neverAskAgain = false)
        {
            var permission = Dialog;
            if (permission == null) return;
            Dialog = null;
            if (allow) Granted.Add(permission);
            else
            {
                denied.Add(permission);
                if (neverAskAgain) NeverAsk.Add(permission);
            }
            PermissionResult?.Invoke(permission, allow);
        }

        /// <summary>
        /// Calls are matched by method or field name alone, whatever class the target names, unlike
        /// Unity, which invokes that member on the real Java class or object; an unlisted name
        /// throws InvalidOperationException here.
        /// </summary>
        internal static object Call(AndroidJavaObject target, string method, object[] args)
        {
            switch (method)
            {
                case "currentActivity": return new AndroidJavaObject("android.app.Activity");
                case "getPackageName": return PackageName;
                case "checkSelfPermission": return Granted.Contains((string)args[1]) ? 0 : -1;
                case "shouldShowRequestPermissionRationale":
                    var permission = (string)args[1];
                    return denied.Contains(permission) && !Granted.Contains(permission) && !NeverAsk.Contains(permission);
                case "requestPermissions":
                    foreach (var requested in (string[])args[1])
                        if (Granted.Contains(requested) || NeverAsk.Contains(requested))
                            PermissionResult?.Invoke(requested, Granted.Contains(requested));
                        else Dialog = requested;
                    return null;
                case "fromParts": return new AndroidJavaObject("android.net.Uri", args);
                case "addCategory":
                case "setFlags": return target;
                case "startActivity":
                    var intent = (AndroidJavaObject)args[0];
                    var uri = (AndroidJavaObject)intent.args[1];
                    Started.Add($"{intent.args[0]} {uri.args[0]}:{uri.args[1]}");
                    return null;
                default: throw new InvalidOperationException($"{target.className}.{method} is not on this device");
            }
        }
    }
}

// Replacement of the Android permission plug-in the game calls (not that plug-in): it asks the
// device through AndroidJavaClass, as a plug-in does, and the device stand-in in stubs/UnityEngine
// answers.
using System;
using UnityEngine;

public enum AndroidPermission
{
    READ_EXTERNAL_STORAGE
}

public static class UniAndroidPermission
{
    private const int Granted = 0;

    public static string GetPermittionStr(AndroidPermission permission)
    {
        return "android.permission." + permission;
    }

    public static bool IsPermitted(AndroidPermission permission)
    {
        using (var compat = new AndroidJavaClass("android.support.v4.content.ContextCompat"))
        {
            return compat.CallStatic<int>("checkSelfPermission", CurrentActivity(), GetPermittionStr(permission)) == Granted;
        }
    }

    /// <summary>Shows the system dialog; the answer calls onAllow or onDeny.</summary>
    public static void RequestPremission(AndroidPermission permission, Action onAllow, Action onDeny)
    {
        string wanted = GetPermittionStr(permission);
        Action<string, bool> onResult = null;
        onResult = (answered, granted) =>
        {
            if (answered != wanted) return;
            AndroidDevice.PermissionResult -= onResult;
            (granted ? onAllow : onDeny)?.Invoke();
        };
        AndroidDevice.PermissionResult += onResult;
        using (var compat = new AndroidJavaClass("android.support.v4.app.ActivityCompat"))
        {
            compat.CallStatic("requestPermissions", CurrentActivity(), new[] { wanted }, 0);
        }
    }

    private static AndroidJavaObject CurrentActivity()
    {
        using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            return player.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }
}

// Stand-in for the UniAndroidPermission plug-in (Android runtime permissions): no device asks
// here, so every permission is held.
using System;

public enum AndroidPermission { WRITE_EXTERNAL_STORAGE }

public static class UniAndroidPermission
{
    public static bool IsPermitted(AndroidPermission permission) { return true; }

    public static void RequestPermission(AndroidPermission permission, Action onAllow = null, Action onDeny = null)
    {
        onAllow?.Invoke();
    }
}

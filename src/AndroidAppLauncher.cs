/*
 * Launches other installed Android apps, sends this app to the background and shows toasts or OK
 * dialogs through Unity's Java bridge. Each method fetches UnityPlayer.currentActivity itself, so
 * the methods share no state and can be called in any order. The two launch methods log a failure
 * and return false instead of throwing. Toast and dialog work is posted to the Android UI thread
 * with runOnUiThread.
 */
using UnityEngine;
using System;

public static class AndroidAppLauncher
{
    public static bool LaunchApp(string packageName)
    {
        try
        {
            // The stacked using blocks release each Java reference in reverse order when the block
            // exits, including on the early return below.
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            using (AndroidJavaObject pm = currentActivity.Call<AndroidJavaObject>("getPackageManager"))
            using (AndroidJavaObject launchIntent = pm.Call<AndroidJavaObject>("getLaunchIntentForPackage", packageName))
            {
                // Android returns null here when the package is not installed or has no launcher
                // activity.
                if (launchIntent == null)
                {
                    Debug.LogWarning($"App não instalado ou sem launcher: {packageName}");
                    return false;
                }

                // FLAG_ACTIVITY_NEW_TASK opens the target in its own task rather than in this
                // activity's task; addFlags returns the same Intent, so the result is dropped.
                launchIntent.Call<AndroidJavaObject>("addFlags", 0x10000000); // NEW_TASK
                currentActivity.Call("startActivity", launchIntent);
                return true;
            }
        }
        catch (Exception e)
        {
            // Java exceptions raised through the bridge reach this catch as C# exceptions and
            // become a false result.
            Debug.LogError($"Falha ao abrir app: {e}");
            return false;
        }
    }

    // Abrir com Activity específica
    public static bool LaunchAppActivity(string packageName, string activityName)
    {
        try
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            using (AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent"))
            {
                // Unlike LaunchApp, nothing is checked first: an unknown package or activity makes
                // startActivity throw, and the catch below turns that into false.
                using (AndroidJavaObject component = new AndroidJavaObject("android.content.ComponentName", packageName, activityName))
                {
                    intent.Call<AndroidJavaObject>("setComponent", component);
                    intent.Call<AndroidJavaObject>("addFlags", 0x10000000);
                    currentActivity.Call("startActivity", intent);
                    // True means only that startActivity returned without throwing.
                    return true;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"Falha ao abrir activity: {e}");
            return false;
        }
    }

    // Método opcional: envia a app atual para segundo plano
    public static void SendAppToBackground()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            // Passing true lets the task move back even when this activity is not its root; the
            // returned bool is ignored.
            currentActivity.Call<bool>("moveTaskToBack", true);
        }
    }

    // Toast (mensagem de aviso sem travar o jogo)
    public static void ShowToast(string message)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            // The runnable runs later, so it releases the activity itself once done with it.
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            // Toasts must be built on the UI thread, so the work runs in a runnable that captures
            // the activity and the message.
            activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                using (activity)
                using (AndroidJavaClass toastClass = new AndroidJavaClass("android.widget.Toast"))
                using (AndroidJavaObject toast = toastClass.CallStatic<AndroidJavaObject>(
                           "makeText", activity, message, toastClass.GetStatic<int>("LENGTH_LONG")))
                {
                    // The duration comes from the Java constant LENGTH_LONG, read above.
                    toast.Call("show");
                }
            }));
        }
    }

    // Native dialog (alert com OK)
    public static void ShowNativeDialog(string title, string message)
    {
        // This try covers only fetching the activity and posting the runnable; anything thrown
        // inside the runnable happens later on the UI thread.
        try
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                // The runnable runs later, so it releases the activity itself once done with it.
                AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    using (activity)
                    using (AndroidJavaClass alertBuilderClass = new AndroidJavaClass("android.app.AlertDialog$Builder"))
                    using (AndroidJavaObject builder = new AndroidJavaObject("android.app.AlertDialog$Builder", activity))
                    {
                        // Each builder setter returns the builder itself, so those results are
                        // dropped.
                        builder.Call<AndroidJavaObject>("setTitle", title);
                        builder.Call<AndroidJavaObject>("setMessage", message);
                        // With cancelable false, Back and taps outside do not close the dialog, so
                        // only OK does.
                        builder.Call<AndroidJavaObject>("setCancelable", false);
                        // A null listener means OK just closes the dialog and runs no callback.
                        builder.Call<AndroidJavaObject>("setPositiveButton", "OK", null);
                        AndroidJavaObject dialog = builder.Call<AndroidJavaObject>("create");
                        dialog.Call("show");
                    }
                }));
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"Erro ao mostrar dialog: {e}");
        }
    }
}

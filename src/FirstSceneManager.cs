/*
 * Startup scene that requires Android external-storage read permission before loading the
 * Initialization scene. It asks once automatically, then polls until permission is granted,
 * offering OK (ask again) or Settings. After loading, the next scene is held back until ready and
 * then activated.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public class FirstSceneManager : MonoBehaviour
{
    [SerializeField] private GameObject settingsButton;
    [SerializeField] private GameObject okButton;
    [SerializeField] private GameObject permissionRequiredView;
    private int clicksCount;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(0.1f);
        // Requests permission immediately if it is missing; that first request counts as click
        // one.
        var isPermitted = UniAndroidPermission.IsPermitted(AndroidPermission.READ_EXTERNAL_STORAGE);
        var shouldShow = false;
        if (!isPermitted)
        {
            Debug.Log("not permitted");
            onClick_permission();
            yield return new WaitForSeconds(0.25f);
        }
        yield return null;
        Debug.Log("Start check permission");
        isPermitted = UniAndroidPermission.IsPermitted(AndroidPermission.READ_EXTERNAL_STORAGE);
        Debug.Log("End check permission=" + isPermitted);
        if (!isPermitted)
        {
            permissionRequiredView.SetActive(true);
            // Polls every 0.25 s until granted. After the user has requested again at least once,
            // Android's rationale flag chooses the button. When it is false, asking again would
            // show no dialog, so Settings is shown instead.
            while (!isPermitted)
            {
                if (clicksCount > 1)
                {
                    shouldShow = shouldShowRequestPermissionRationale();
                    okButton.SetActive(shouldShow);
                    settingsButton.SetActive(!shouldShow);
                }
                else
                {
                    okButton.SetActive(true);
                    settingsButton.SetActive(false);
                }
                yield return new WaitForSeconds(0.25f);
                Debug.Log("Start check permission 2");
                isPermitted = UniAndroidPermission.IsPermitted(AndroidPermission.READ_EXTERNAL_STORAGE);
                Debug.Log("End check permission 2=" + isPermitted);
                if (isPermitted)
                {
                    permissionRequiredView.SetActive(false);
                }
            }
        }

        yield return new WaitForSeconds(0.25f);
        // With activation disabled, Unity stops load progress at 0.9. The loop waits for that,
        // then activates the scene one second later.
        var scene = SceneManager.LoadSceneAsync("Initialization");
        scene.allowSceneActivation = false;
        
        while (scene.progress < 0.9f)
        {
            yield return null;
        }
        
        yield return new WaitForSeconds(1f);
        scene.allowSceneActivation = true;
    }
    
    /// <summary>
    /// Counts each request. The callbacks are empty because the coroutine polls the permission
    /// itself.
    /// </summary>
    public void onClick_permission()
    {
        clicksCount++;
        UniAndroidPermission.RequestPremission(AndroidPermission.READ_EXTERNAL_STORAGE, () =>
        {
        }, () =>
        {
        });
    }

    /// <summary>
    /// Asks Android via JNI whether the app should explain the permission before asking again.
    /// </summary>
    private bool shouldShowRequestPermissionRationale()
    {
        Debug.Log("start shouldShowRequestPermissionRationale");
        using var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        using var activityCompat = new AndroidJavaClass("android.support.v4.app.ActivityCompat");
        bool result = activityCompat.CallStatic<bool>("shouldShowRequestPermissionRationale", currentActivity, UniAndroidPermission.GetPermittionStr(AndroidPermission.READ_EXTERNAL_STORAGE));

        Debug.Log("shouldShowRequestPermissionRationale resul=" + result);
        return result;
    }
    
    /// <summary>
    /// Opens this app's system settings page so the user can grant the permission manually. JNI
    /// failures are logged, not rethrown.
    /// </summary>
    public void onClick_settings()
    {
        try
        {
            using (var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var context = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                var packageName = context.Call<string>("getPackageName");

                using (var uriClass = new AndroidJavaClass("android.net.Uri"))
                using (var uriObject = uriClass.CallStatic<AndroidJavaObject>("fromParts", "package", packageName,
                    null))
                using (var intentObject = new AndroidJavaObject(
                    "android.content.Intent", "android.settings.APPLICATION_DETAILS_SETTINGS", uriObject))
                {
                    intentObject.Call<AndroidJavaObject>("addCategory", "android.intent.category.DEFAULT");
                    intentObject.Call<AndroidJavaObject>("setFlags", 268435456);
                    context.Call("startActivity", intentObject);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    private void Update()
    {
        // Escape is held-checked every frame, so pressing it quits at once.
        if (Input.GetKey(KeyCode.Escape))
        {
            onClick_exit();
        }    
    }

    public void onClick_exit()
    {
       Application.Quit(); 
    }
}

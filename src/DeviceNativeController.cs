/*
 * Forwards the user ID and token from AppController to the object returned by
 * LocationServiceFactory.GetService. It also starts or stops that service.
 */
using UnityEngine;

public class DeviceNativeController : MonoBehaviour
{
    public void NativeStart()
    {
        SetUserID();
        // Invoke runs StartService by name one second later, so the user ID is sent before the
        // service starts.
        Invoke("StartService", 1f);     
    }


    public void StartService()
    {
        LocationServiceFactory.GetService().start();
    }

    public void StopService()
    {
        LocationServiceFactory.GetService().stop();
    }
    
    public void SetUserID ()
    {
        // An empty ID is only logged and not sent, yet NativeStart still schedules StartService.
        if (!string.IsNullOrEmpty(AppController.userID))
        {
            LocationServiceFactory.GetService().sendUserID(AppController.userID);
        }
        else
        {
            Debug.Log("UserID is empty");
        }
    }

    /// <summary>
    /// Not called from NativeStart, so the token must be sent separately.
    /// </summary>
    public void SetToken()
    {
        if (!string.IsNullOrEmpty(AppController.token))
        {
            LocationServiceFactory.GetService().sendToken(AppController.token);
        }
        else
        {
            Debug.Log("Token is empty");
        }
    }
}

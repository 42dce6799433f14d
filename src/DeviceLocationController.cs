/*
 * Stores the device identifier, then starts the location service if the user has enabled it. A
 * coroutine waits for initialisation and then raises a ready or fail event. Meanwhile, Update
 * copies the latest fix into AppController on each frame that the service is Running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

public class DeviceLocationController : MonoBehaviour
{
    public UnityEvent OnNoLocationServices;
    public UnityEvent OnLocationFail;
    public UnityEvent OnLocationServiceReady;

    public HaloController haloController;

    void Start()
    {               
        AppController.deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
        // If location is disabled by the user, OnNoLocationServices fires immediately and no
        // coroutine starts.
        InstatiateLocation();
    }

    private void Update()
    {
        // Copying only while Running keeps stale or zero lastData out of AppController.
        if (Input.location.status == LocationServiceStatus.Running)
        {
            GetLocation();
        }      
    }

    void GetLocation ()
    {
        AppController.currentLatitude = Input.location.lastData.latitude;
        AppController.currentLongitude = Input.location.lastData.longitude;
        AppController.altitude = Input.location.lastData.altitude;
        AppController.horizontalAccuracy = Input.location.lastData.horizontalAccuracy;
        AppController.lastLocationTimestamp = Input.location.lastData.timestamp;
    }

    public void InstatiateLocation ()
    {
        if (Input.location.isEnabledByUser)
        {
            StartCoroutine("InitializeLocationService");
        }
        else
        {
            Debug.LogError("No location services enabled");
            OnNoLocationServices.Invoke();
        }
    }

    IEnumerator InitializeLocationService()
    {
        // Started first: the status stays Stopped until Start is called.
        Input.location.Start();

        // Each loop pass waits one second, so this allows up to about 600 s (10 minutes) of
        // initialising.
        int maxWait = 600;

        while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            yield return new WaitForSeconds(1);
            maxWait--;
        }
        
        // On timeout the coroutine ends without invoking any of the three events.
        if (maxWait < 1)
        {
            Debug.Log("Timed out");
            yield break;
        }

        if (Input.location.status == LocationServiceStatus.Failed)
        {
            OnLocationFail.Invoke ();
            Debug.Log("Unable to determine device location");
            yield break;
        }

        Debug.Log("Access granted and location value could be retrieved");

        // Reached for any status other than Failed once initialisation has ended.
        OnLocationServiceReady.Invoke ();        
    }
}

/*
 * Enables the compass on Start, then copies its heading accuracy, magnetic and true heading and
 * raw vector into AppController's static fields every frame.
 */
using UnityEngine;

public class DeviceCompass : MonoBehaviour
{

	// Use this for initialization
	void Start ()
    {
        // The compass must be enabled before its values are meaningful, and it stays on for the
        // object's lifetime.
        Input.compass.enabled = true;
    }

    // Update is called once per frame
    void Update ()
    {
        GetCompassData();
    }

    void GetCompassData()
    {
        AppController.headingAccuracy = Input.compass.headingAccuracy;
        AppController.magneticHeading = Input.compass.magneticHeading;
        AppController.rawVector = Input.compass.rawVector;
        AppController.trueHeading = Input.compass.trueHeading;
    }
}

/*
 * Shows debug readings every frame: AppController's user ID, latitude and longitude joined by a
 * colon, true heading rounded up to a whole number, and the raw accelerometer and gyroscope
 * gravity vectors.
 */
using UnityEngine;
using TMPro;

public class PanelInfo : MonoBehaviour
{
    // Teksti
    public TMP_Text iD;
    public TMP_Text location;
    public TMP_Text heading;
    public TMP_Text accelerometer;
    public TMP_Text gyroscope;

    // Inititalisation
    void Start()
    {
        
    }

    // Update
    void Update()
    {
        this.iD.text = AppController.userID;
        this.location.text = AppController.currentLatitude + ":" + AppController.currentLongitude;
        this.heading.text = Mathf.CeilToInt(AppController.trueHeading).ToString();
        this.accelerometer.text = Input.acceleration.ToString();
        this.gyroscope.text = Input.gyro.gravity.ToString();
    }
}

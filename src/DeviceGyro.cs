/*
 * Records gyro and accelerometer readings for a duration taken from Firebase Remote Config,
 * appending one text sample per frame. SubmitMotion creates a new Motion tagged with
 * AppController.userID and starts the recording coroutine. When the time is up, the accumulated
 * text is stored in the Motion and OnMotionFinish fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Database;
using Firebase.RemoteConfig;
using UnityEngine;
using UnityEngine.Events;

public class DeviceGyro : MonoBehaviour
{
    /// <summary>
    /// Shared static record: userID is set when recording starts, telemetry only when it ends, and
    /// timestamp is never set here.
    /// </summary>
    public static Motion currentMotionData;

    /// <summary>
    /// Accumulates Time.deltaTime, so it counts seconds of frame time.
    /// </summary>
    float motionRecordTimer;

    public UnityEvent OnMotionFinish;

    [Serializable]
    public class Motion
    {       
        public string userID;
        public string telemetry;        
        public string timestamp;
    }

    // Use this for initialization
    void Start()
    {
        // Gyro readings are read in MotionRecorder, so the gyro is enabled before any recording.
        Input.gyro.enabled = true;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SubmitMotion()
    {
        currentMotionData = new Motion();
        currentMotionData.userID = AppController.userID;

        // Started by name as a string, so renaming MotionRecorder requires changing this literal.
        StartCoroutine("MotionRecorder");
    }

    IEnumerator MotionRecorder()
    {
        // One vibration marks the start of recording and another at the end marks its finish.
        Handheld.Vibrate();

        string motionData = string.Empty;

        motionRecordTimer = 0;

        // The Remote Config value is read and cast to int on every iteration. For example, a value
        // of 3 records until the timer passes 3 s, about 180 samples at 60 fps.
        while (motionRecordTimer < (int)FirebaseRemoteConfig.GetValue("motion_submit_duration").LongValue)
        {
            // Samples are concatenated with no separator between them, each like "{accel:(x, y, z)
            // , gravity:(...) ...}". Number formatting follows the current culture.
            motionData += "{accel:(" +
                          Input.acceleration.x + ", " +
                          Input.acceleration.y + ", " +
                          Input.acceleration.z + ") , " +
                          "gravity:(" +
                          Input.gyro.gravity.x + ", " +
                          Input.gyro.gravity.y + ", " +
                          Input.gyro.gravity.z + ") , " +
                          "rotationRate:(" +
                          Input.gyro.rotationRate.x + ", " +
                          Input.gyro.rotationRate.y + ", " +
                          Input.gyro.rotationRate.z + ") , " +
                          "rotationRateUnbiased:(" +
                          Input.gyro.rotationRateUnbiased.x + ", " +
                          Input.gyro.rotationRateUnbiased.y + ", " +
                          Input.gyro.rotationRateUnbiased.z + ") , " +
                          "userAcceleration:(" +
                          Input.gyro.userAcceleration.x + ", " +
                          Input.gyro.userAcceleration.y + ", " +
                          Input.gyro.userAcceleration.z + ")}";

            motionRecordTimer += Time.deltaTime;

            // Yielding null waits one frame, giving one sample per rendered frame.
            yield return null;
        }

        Handheld.Vibrate();
        currentMotionData.telemetry = motionData;       
        OnMotionFinish.Invoke();

    }
}

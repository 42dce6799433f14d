/*
 * These tests check the location, compass and native background-location controllers. Input fields
 * are set before the components start. Results are then read from static AppController fields,
 * from the texts of PanelInfo and Debugger, and, through the "__Internal" functions, from the
 * state that the native library recorded.
 */
using System;
using System.Runtime.InteropServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DeviceTests : EngineTest
{
    // The native stand-in's state, read back.
    [DllImport("__Internal")]
    private static extern int bglocation_running();

    /// <summary>
    /// These return pointers to UTF-8 strings, read back with Marshal.PtrToStringUTF8.
    /// </summary>
    [DllImport("__Internal")]
    private static extern IntPtr bglocation_user_id();

    [DllImport("__Internal")]
    private static extern IntPtr bglocation_token();

    [Fact]
    public void LocationAndCompassReachAppControllerAndThePanelsShowThem()
    {
        Input.location.isEnabledByUser = true;
        Input.location.lastData = new LocationInfo { latitude = 60.17f, longitude = 24.94f, altitude = 12f, horizontalAccuracy = 5f, timestamp = 1765700000 };
        Input.compass.trueHeading = 359.2f;
        Input.compass.magneticHeading = 350f;
        Input.acceleration = new Vector3(0f, -1f, 0f);
        Input.gyro.gravity = new Vector3(0f, -9.81f, 0f);
        // The user id is set before the components are made, so the panel and debugger can show
        // it.
        AppController.userID = "player-1";
        DeviceLocationController location = Make<DeviceLocationController>("AppController");
        location.gameObject.AddComponent<DeviceCompass>();
        int ready = 0;
        location.OnLocationServiceReady.AddListener(() => ready++);
        PanelInfo panel = Make<PanelInfo>("Panel-Info");
        panel.iD = Make<TMP_Text>("ID");
        panel.location = Make<TMP_Text>("Location");
        panel.heading = Make<TMP_Text>("Heading");
        panel.accelerometer = Make<TMP_Text>("Accelerometer");
        panel.gyroscope = Make<TMP_Text>("Gyroscope");
        Debugger debugger = Make<Debugger>("Debugger");
        debugger.userID = Make<Text>("User");

        // Started, the service initializes until the device reports it running.
        Host.Run(1.5f);
        // While the status stays Initializing, OnLocationServiceReady must not be raised, even
        // after 1.5 s.
        Assert.Equal((0, LocationServiceStatus.Initializing), (ready, Input.location.status));
        Input.location.status = LocationServiceStatus.Running;
        // Once the status is Running, the ready event is expected within 1.1 s, together with the
        // copied location, compass and device id values.
        Host.Run(1.1f);
        Assert.Equal(1, ready);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, AppController.deviceUniqueIdentifier);
        // lastLocationTimestamp is a double, hence the d suffix on the expected tuple value.
        Assert.Equal((60.17f, 24.94f, 12f, 5f, 1765700000d), (AppController.currentLatitude, AppController.currentLongitude, AppController.altitude, AppController.horizontalAccuracy, AppController.lastLocationTimestamp));
        Assert.True(Input.compass.enabled);
        Assert.Equal((359.2f, 350f), (AppController.trueHeading, AppController.magneticHeading));
        Assert.Equal(("player-1", "player-1"), (panel.iD.text, debugger.userID.text));
        Assert.Equal(60.17f + ":" + 24.94f, panel.location.text);
        Assert.Equal("360", panel.heading.text);
        Assert.Equal((Input.acceleration.ToString(), Input.gyro.gravity.ToString()), (panel.accelerometer.text, panel.gyroscope.text));
    }

    [Fact]
    public void LocationOffOrAFailedServiceIsReportedAndNothingStarts()
    {
        DeviceLocationController off = Make<DeviceLocationController>("AppController");
        int none = 0, failed = 0, ready = 0;
        off.OnNoLocationServices.AddListener(() => none++);
        Host.Frame();
        // isEnabledByUser is not set before this start, and one frame must raise
        // OnNoLocationServices once.
        Assert.Equal(1, none);

        Input.location.isEnabledByUser = true;
        // A recognisable latitude is set so that the check below can show that the failed service
        // copied no location into AppController.
        Input.location.lastData = new LocationInfo { latitude = -33.9f };
        DeviceLocationController failing = Make<DeviceLocationController>("AppController");
        failing.OnLocationFail.AddListener(() => failed++);
        failing.OnLocationServiceReady.AddListener(() => ready++);
        Host.Frame();
        Input.location.status = LocationServiceStatus.Failed;
        Host.Run(1.1f);
        Assert.Equal((1, 0), (failed, ready));
        Assert.NotEqual(-33.9f, AppController.currentLatitude);
    }

    [Fact]
    public void TheNativeServiceGetsTheUserIdAndTokenThenStartsAndStops()
    {
        GameObject go = SignIn();
        DeviceNativeController native = go.AddComponent<DeviceNativeController>();
        // Stopping first makes the native running flag 0 before the start is timed.
        Host.Call(native.StopService);
        Host.Call(native.NativeStart);
        Assert.Equal(AppController.userID, Marshal.PtrToStringUTF8(bglocation_user_id()));
        // The user id reaches the native side at once, but the service must start only between 0.9
        // s and 1.1 s after NativeStart.
        Host.Run(0.9f);
        Assert.Equal(0, bglocation_running());
        Host.Run(0.2f);
        Assert.Equal(1, bglocation_running());
        Host.Call(native.SetToken);
        Assert.Equal(AppController.token, Marshal.PtrToStringUTF8(bglocation_token()));
        Host.Call(native.StopService);
        Assert.Equal(0, bglocation_running());
    }

    [Fact]
    public void AnEmptyUserIdOrTokenIsLoggedAndNotSent()
    {
        DeviceNativeController native = Make<DeviceNativeController>("AppController");
        AppController.userID = "someone";
        AppController.token = "token";
        native.SetUserID();
        native.SetToken();
        AppController.userID = string.Empty;
        AppController.token = string.Empty;
        // Empty values are expected to be logged and not sent, so the native side keeps "someone"
        // and "token" from the calls before.
        native.SetUserID();
        native.SetToken();
        Assert.Contains("UserID is empty", this.log.ToString());
        Assert.Contains("Token is empty", this.log.ToString());
        Assert.Equal(("someone", "token"), (Marshal.PtrToStringUTF8(bglocation_user_id()), Marshal.PtrToStringUTF8(bglocation_token())));
    }
}

/*
 * Builds the start-up objects in code and wires a chain of events between them. Firebase
 * initialization starts remote config and sign-in. A login starts the database and
 * native.NativeStart. Database readiness activates the inactive listener object and calls
 * native.SetToken, and each finished gyro motion is submitted to the database. The listeners added
 * to the storage events here only print which start-up case occurred, and Host.Run then drives the
 * frames in which this chain plays out.
 */
using UnityEngine;

/// <summary>
/// Does the engine's part: creates the start-up objects with the game's components, links their
/// events as the scene does, and runs a few seconds of frames.
/// </summary>
public static class Program
{
    public static void Main()
    {
        GameObject app = new GameObject("AppController");
        app.AddComponent<AppController>();
        DataStorage storage = app.AddComponent<DataStorage>();
        FirebaseController firebase = app.AddComponent<FirebaseController>();
        FirebaseAuthController signin = app.AddComponent<FirebaseAuthController>();
        FirebaseRemoteConfigController remoteConfig = app.AddComponent<FirebaseRemoteConfigController>();
        FirebaseDatabaseController database = app.AddComponent<FirebaseDatabaseController>();
        DeviceNativeController native = app.AddComponent<DeviceNativeController>();
        app.AddComponent<DeviceLocationController>();
        app.AddComponent<DeviceCompass>();
        DeviceGyro gyro = app.AddComponent<DeviceGyro>();

        // The listeners start once the database is ready.
        GameObject listeners = new GameObject("Database");
        listeners.SetActive(false);
        listeners.AddComponent<DatabaseTargetLocation>();
        listeners.AddComponent<DatabaseUserInterface>();
        listeners.AddComponent<DatabaseUserInterfaceScreens>();
        listeners.AddComponent<DatabaseUserQuest>();
        listeners.AddComponent<DatabaseUserStats>();

        firebase.OnInitialized.AddListener(remoteConfig.InitializeFirebaseRemoteSettings);
        firebase.OnInitialized.AddListener(signin.Signin);
        signin.OnLogin.AddListener(database.Initialize);
        signin.OnLogin.AddListener(native.NativeStart);
        database.OnDatabaseReady.AddListener(() => listeners.SetActive(true));
        database.OnDatabaseReady.AddListener(native.SetToken);
        gyro.OnMotionFinish.AddListener(database.SubmitMotion);
        storage.OnNewInstall.AddListener(() => System.Console.WriteLine("[Example] a new install"));
        storage.OnLoaded.AddListener(() => System.Console.WriteLine("[Example] installed before: Authenticated was saved"));

        // Every listener is attached before the frames run, so events raised in the first frame
        // already reach them.
        Host.Run(4f);
    }
}

/*
 * Writes the user's profile, wishes, locations and motion telemetry to the Firebase Realtime
 * Database, under paths keyed by AppController.userID. Initialize schedules
 * InitializeFirebaseDatabase, which checks Firebase dependencies, sets the database URL, takes the
 * root reference and writes device and settings details when a user ID is known. Success sets a
 * flag that Update turns into a single OnDatabaseReady call on a later frame. Every write goes
 * through UpdateDatabaseDirectly, which updates one path per call and schedules a new
 * initialization when no reference exists yet.
 */
using System.Collections.Generic;
using UnityEngine;
using Firebase.Unity.Editor;
using Firebase.Database;
using Firebase;
using Firebase.Extensions;
using System;
using System.Threading.Tasks;
using UnityEngine.Events;
using Firebase.Auth;

public class FirebaseDatabaseController : MonoBehaviour
{
    public HaloController haloController;
    private DatabaseReference databaseReference;
    private DependencyStatus dependencyStatus;
    public UnityEvent OnDatabaseReady;
    public InterfaceController interfaceController;
    private DataSnapshot dataSnapshot;
    /// <summary>
    /// Set by the dependency callback and cleared by Update, so OnDatabaseReady fires once per
    /// successful initialization.
    /// </summary>
    private bool _database;

    public void Initialize()
    {
        // MonoBehaviour.Invoke calls InitializeFirebaseDatabase by name half a second later;
        // repeated calls schedule repeated initializations.
        Invoke("InitializeFirebaseDatabase", 0.5f);
    }

    // Initialize the Firebase database:
    public void InitializeFirebaseDatabase()
    { 
        Debug.Log("InitializeFirebaseDatabase");
        // The continuation runs on the main thread, so it can touch Unity objects and the fields
        // that Update reads.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWithOnMainThread(task =>
        {
            dependencyStatus = task.Result;
            if (dependencyStatus == DependencyStatus.Available)
            {
                /// For web
                FirebaseApp app = FirebaseApp.DefaultInstance;
                ///For web
                FirebaseEditorExtensions.SetEditorDatabaseUrl(app, "https://sample-project.firebaseio.example/");

                // A configured URL replaces the fixed one set just above; without one, the root
                // reference is never taken and later writes find databaseReference null.
                if (app.Options.DatabaseUrl != null)
                {
                    /// For Mobile
                    FirebaseEditorExtensions.SetEditorDatabaseUrl(app, app.Options.DatabaseUrl);
                    databaseReference = FirebaseDatabase.DefaultInstance.RootReference;
                    // Profile writes need a user ID, so initialization should follow sign-in;
                    // maxTravelDistance is written as the string "1000".
                    if (AppController.userID.Length > 0)
                    {
                        UpdateDatabaseDirectly("userProfile/" + AppController.userID + "/settings/maxTravelDistance/", "1000");
                        UpdateDatabaseDirectly("userProfile/" + AppController.userID + "/settings/systemLanguage/", AppController.systemLanguage);
                        UpdateDatabaseDirectly("userProfile/" + AppController.userID + "/info/version", Application.version);
                        UpdateDatabaseDirectly("userProfile/" + AppController.userID + "/info/deviceModel", SystemInfo.deviceModel);
                        UpdateDatabaseDirectly("userProfile/" + AppController.userID + "/info/deviceName", SystemInfo.deviceName);
                        UpdateDatabaseDirectly("userProfile/" + AppController.userID + "/info/deviceType", SystemInfo.deviceType.ToString());
                        UpdateDatabaseDirectly("userProfile/" + AppController.userID + "/info/operatingSystem", SystemInfo.operatingSystem);
                    }
                    else
                    {
                        Debug.LogError("UpdateUserInfo FAIL");
                    }
                }

                // Set whether or not the URL branch ran, so OnDatabaseReady can fire while
                // databaseReference is still null.
                _database = true;
            }
            else
            {
                Debug.LogError(String.Format(
                  "Could not resolve all Firebase dependencies: {0}",
                  dependencyStatus));
            }
        });
    }

    public void CheckDatabase()
    {
        if (databaseReference == null)
        {
            Debug.LogError("Force Initialize");
            Initialize();
        }
    }

    public void UpdateDatabaseDirectly(string field, string value)
    {
        Debug.LogWarning("UpdateDatabaseDirectly:field " + field + " = " + value);
        if (databaseReference != null)
        {
            string key = databaseReference.Push().Key;
            Dictionary<string, object> _value = new Dictionary<string, object>();
            // The whole slash-separated path is one key, so UpdateChildrenAsync writes only that
            // leaf and leaves sibling values under the same parents untouched; the task is not
            // awaited and its failures are not reported.
            _value[field] = value;
            databaseReference.UpdateChildrenAsync(_value);
        }
        else
        {
            Debug.LogError("databaseReference do not exists");
            // The value is not queued: it is dropped and only initialization is scheduled again.
            Initialize();
        }
    }





    public void UpdateEmail()
    {
        UpdateDatabaseDirectly("userProfile/" + AppController.userID + "/settings/authentication/email", AppController.email);
    }

    public void UpdatePhone()
    {
        UpdateDatabaseDirectly("userProfile/" + AppController.userID + "/settings/authentication/phoneNumber", AppController.phoneCountryCode + AppController.phoneNumber);
    }

    public void UpdatePlayername()
    {
        UpdateDatabaseDirectly("userProfile/" + AppController.userID + "/settings/playerName", AppController.playerName);
    }

    public void SubmitWish()
    {
        Debug.Log("SubmitWish >>> " + AppController.wish);
        // Read once so the wish and its latitude and longitude land under the same timestamp node.
        var timestamp = AppController.timestamp;
        UpdateDatabaseDirectly("userWishes/" + AppController.userID + "/" + timestamp + "/wish", AppController.wish);
        // Coordinates are stored as strings formatted with the current culture.
        UpdateDatabaseDirectly("userWishes/" + AppController.userID + "/" + timestamp + "/location/lat", AppController.currentLatitude.ToString());
        UpdateDatabaseDirectly("userWishes/" + AppController.userID + "/" + timestamp + "/location/lon", AppController.currentLongitude.ToString());
    }

    public void SubmitLocation()
    {
        var timestamp = AppController.timestamp;
        // currentLocation.y is the latitude and x the longitude, as HaloController fills them.
        UpdateDatabaseDirectly("lastLocation/" + AppController.userID + "/places/" + timestamp + "/lat", haloController.currentLocation.y.ToString());
        UpdateDatabaseDirectly("lastLocation/" + AppController.userID + "/places/" + timestamp + "/lon", haloController.currentLocation.x.ToString());
    }

    public void SubmitMotion()
    {
        // Uses the same shared timestamp as SubmitWish, with the motion data taken from
        // DeviceGyro.
        var timestamp = AppController.timestamp;
        UpdateDatabaseDirectly("phoneshakeTelemetry/" + AppController.userID + "/" + timestamp + "/location/lat", AppController.currentLatitude.ToString());
        UpdateDatabaseDirectly("phoneshakeTelemetry/" + AppController.userID + "/" + timestamp + "/location/lon", AppController.currentLongitude.ToString());
        UpdateDatabaseDirectly("phoneshakeTelemetry/" + AppController.userID + "/" + timestamp + "/telemetry", DeviceGyro.currentMotionData.telemetry);
    }

    Task DatabasePush(string dataField, object item)
    {
        // Writes only for a signed-in user; otherwise it returns an already finished task, so
        // callers can await either way.
        if (FirebaseAuth.DefaultInstance.CurrentUser != null)
        {
            // Push adds a child under a generated unique key, and JsonUtility serializes only the
            // fields Unity can serialize.
            return databaseReference.Child(dataField).Push().SetRawJsonValueAsync(JsonUtility.ToJson(item));
        }
        else
        {
            return Task.FromResult(new object());
        }
    }





    void Update()
    {
        // Raising the event here, on a later frame than the Firebase callback, keeps listeners out
        // of that callback.
        if (_database)
        {
            _database = false;
            OnDatabaseReady.Invoke();
        }
    }
}

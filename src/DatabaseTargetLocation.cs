/*
 * Mirrors the user's targetLocation node from Firebase Realtime Database into static AppController
 * fields, then raises OnTargetLocation. Both the listener registered in Start and the on-demand
 * ReadTargetLocation pass their snapshots to TargetLocationUpdate, which parses the values and
 * sets a flag. Update polls that flag and invokes the event, so subscribers run in Unity's frame
 * loop even when the snapshot arrived in a ContinueWith continuation, which is not bound to the
 * main thread. AppController.userID must be set before Start runs, because the database path is
 * built from it.
 */
using Firebase.Database;
using UnityEngine;
using UnityEngine.Events;

public class DatabaseTargetLocation : MonoBehaviour
{
    /// <summary>
    /// Handoff flag between the database callbacks and Update. Several snapshots arriving within
    /// one frame still produce a single OnTargetLocation call.
    /// </summary>
    private bool _targetLocation = false;
    public UnityEvent OnTargetLocation;

    void Start()
    {
        StartListener_TargetLocation();
    }

    private void StartListener_TargetLocation()
    {
        // The path is built once here, so a later change to AppController.userID does not move
        // this listener. Firebase fires ValueChanged once with the current value after
        // registration, and again on each change.
        FirebaseDatabase.DefaultInstance.GetReference("userProfile/" + AppController.userID + "/targetLocation")
            .ValueChanged += (object sender, ValueChangedEventArgs targetLocation) =>
            {
                // On error no AppController field changes and no event is raised.
                if (targetLocation.DatabaseError != null)
                {
                    Debug.LogError(targetLocation.DatabaseError.Message);
                    return;
                }
                TargetLocationUpdate(targetLocation.Snapshot);
            };
    }

    void Update()
    {
        if (_targetLocation)
        {
            // The flag is cleared before Invoke, so a handler that starts another read can set it
            // again for a later frame.
            _targetLocation = false;
            OnTargetLocation.Invoke();
        }
    }

    public void ReadTargetLocation()
    {
        Debug.Log("ReadTargetLocation");
        FirebaseDatabase.DefaultInstance.GetReference("userProfile/" + AppController.userID + "/targetLocation").GetValueAsync()
            .ContinueWith(task =>
            {
                // A failed read is logged, and the listener stays the source of updates.
                if (task.IsFaulted)
                {
                    Debug.LogError(task.Exception);
                }
                else if (task.IsCompleted)
                {
                    DataSnapshot snapshot = task.Result;
                    TargetLocationUpdate(snapshot);
                }
            }
            );
    }

    void TargetLocationUpdate(DataSnapshot dataSnapshot)
    {
        Debug.Log("TargetLocationUpdate");
        // Latitude and longitude are zeroed first, so a snapshot without lat or lon yields 0
        // rather than a stale value; radius, temperature and distance keep their previous values
        // when their keys are absent.
        if (dataSnapshot.Children != null)
        {
            AppController.targetLatitude = 0;
            AppController.targetLongitude = 0;

            foreach (DataSnapshot item in dataSnapshot.Children)
            {
                if (item.Key == "lat")
                {
                    // float.TryParse writes 0 when parsing fails and uses the current culture, so
                    // "52.5" becomes 0 under a culture whose decimal separator is a comma.
                    float.TryParse(item.Value.ToString(), out AppController.targetLatitude);
                }
                if (item.Key == "lon")
                {
                    float.TryParse(item.Value.ToString(), out AppController.targetLongitude);
                }
                if (item.Key == "radius")
                {
                    float.TryParse(item.Value.ToString(), out AppController.targetRadius);
                }
                if (item.Key == "temperature")
                {
                    float.TryParse(item.Value.ToString(), out AppController.temperature);
                }
                if (item.Key == "distance")
                {
                    float.TryParse(item.Value.ToString(), out AppController.targetDistanceRemote);
                }
            }
            // Set even when none of the expected keys were present.
            _targetLocation = true;
        }
        else
        {
            // Only radius and temperature are reset on this path; target latitude, longitude and
            // distance keep their earlier values.
            AppController.targetRadius = 0;
            AppController.temperature = 0;
            Debug.Log("Target location empty");
        }
    }
}

/*
 * Mirrors the score in the user's stats node into AppController.orValue and raises OnUserStats
 * from Update. Unlike the other readers, Start both registers the listener and issues a one-off
 * read. Two snapshots therefore normally arrive, and OnUserStats fires once or twice, depending on
 * whether both land before the same frame's Update.
 */
using Firebase.Database;
using UnityEngine;
using UnityEngine.Events;

public class DatabaseUserStats : MonoBehaviour
{
    /// <summary>
    /// Set by UserStatsUpdate and consumed once per frame by Update.
    /// </summary>
    private bool _userStats = false;
    public UnityEvent OnUserStats;

    void Start()
    {
        StartListener_UserStats();
        // Issues an extra read immediately in addition to the listener's own initial delivery.
        ReadUserStats();
    }

    void Update()
    {
        if (_userStats)
        {
            _userStats = false;
            OnUserStats.Invoke();
        }
    }

    private void StartListener_UserStats()
    {
        FirebaseDatabase.DefaultInstance.GetReference("userProfile/" + AppController.userID + "/stats")
            .ValueChanged += (object sender, ValueChangedEventArgs stats) =>
            {
                if (stats.DatabaseError != null)
                {
                    Debug.LogError(stats.DatabaseError.Message);
                    return;
                }
                UserStatsUpdate(stats.Snapshot);
            };
    }

    public void ReadUserStats()
    {
        Debug.Log("ReadUserStats");
        FirebaseDatabase.DefaultInstance.GetReference("userProfile/" + AppController.userID + "/stats").GetValueAsync()
            .ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    Debug.LogError(task.Exception);
                }
                else if (task.IsCompleted)
                {
                    DataSnapshot snapshot = task.Result;
                    UserStatsUpdate(snapshot);
                }
            }
            );
    }

    void UserStatsUpdate(DataSnapshot dataSnapshot)
    {
        if (dataSnapshot.Children != null)
        {
            foreach (DataSnapshot item in dataSnapshot.Children)
            {
                if (item.Key == "score")
                {
                    // Stored as text unchanged; for example, a numeric 120 becomes "120". When
                    // there is no score key, the previous value stays.
                    AppController.orValue = item.Value.ToString();
                }
            }

            // Set for any non-null snapshot, even one without a score.
            _userStats = true;
        }
        else
        {
            Debug.Log("User Stats Empty");
        }
    }
}

using Firebase.Database;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Reads the active screen's title, text and id into AppController and raises
/// OnUserInterfaceScreens through the same listener, read and Update-flag sequence as the other
/// database readers. The event fires only when both title and text are non-empty, but the screen
/// flags are updated in every case.
/// </summary>
public class DatabaseUserInterfaceScreens : MonoBehaviour
{
    private bool _interfaceScreen = false;
    public UnityEvent OnUserInterfaceScreens;

    void Start()
    {
        StartListener_UserInterfaceScreens();
    }

    void Update()
    {
        if (_interfaceScreen)
        {
            _interfaceScreen = false;
            OnUserInterfaceScreens.Invoke();
        }
    }

    private void StartListener_UserInterfaceScreens()
    {
        // Listens to the screen child of interface, which DatabaseUserInterface also receives as
        // part of its own node.
        FirebaseDatabase.DefaultInstance.GetReference("userProfile/" + AppController.userID + "/interface/screen")
            .ValueChanged += (object sender, ValueChangedEventArgs userInterfaceScreen) =>
            {
                if (userInterfaceScreen.DatabaseError != null)
                {
                    Debug.LogError(userInterfaceScreen.DatabaseError.Message);
                    return;
                }
                UserInterfaceScreenUpdate(userInterfaceScreen.Snapshot);
            };
    }

    public void ReadUserInterfaceScreens()
    {
        Debug.Log("ReadUserInterfaceScreens");
        FirebaseDatabase.DefaultInstance.GetReference("userProfile/" + AppController.userID + "/interface/screen").GetValueAsync()
            .ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    Debug.LogError(task.Exception);
                }
                else if (task.IsCompleted)
                {
                    DataSnapshot snapshot = task.Result;
                    UserInterfaceScreenUpdate(snapshot);
                }
            }
            );
    }

    void UserInterfaceScreenUpdate(DataSnapshot dataSnapshot)
    {
        // Both screen flags are recomputed on every snapshot.
        AppController.screen_Wish = false;
        AppController.screen_Quest = false;

        if (dataSnapshot.Children != null)
        {
            // Title and text are emptied only when there is a snapshot to parse; on the else path
            // they keep their old values while both screen flags are already false.
            AppController.activeScreenTitle = string.Empty;
            AppController.activeScreenText = string.Empty;

            foreach (DataSnapshot item in dataSnapshot.Children)
            {
                if (item.Key == "title")
                {
                    AppController.activeScreenTitle = item.Value.ToString();
                }
                if (item.Key == "text")
                {
                    AppController.activeScreenText = item.Value.ToString();
                }
                if (item.Key == "id")
                {
                    // The id selects at most one flag. For example, "Screen-Wish" sets
                    // screen_Wish, and any other id leaves both flags false.
                    if (string.Compare(item.Value.ToString(), "Screen-Wish") == 0)
                    {
                        AppController.screen_Wish = true;
                    }
                    if (string.Compare(item.Value.ToString(), "Screen-Quest") == 0)
                    {
                        AppController.screen_Quest = true;
                    }
                }
            }
            // For example, title "Hi" with empty text raises no event, though screen_Wish or
            // screen_Quest may already have changed.
            if (AppController.activeScreenTitle.Length > 0 && AppController.activeScreenText.Length > 0)
            {
                _interfaceScreen = true;
            }
        }
        else
        {
            Debug.Log("User interface empty");
        }
    }
}

/*
 * Copies on/off switches for UI elements from the user's interface node into AppController, then
 * signals through OnInterface. The ValueChanged listener and ReadUserInterface both feed
 * UserInterfaceUpdate, which turns each child's value into a bool and assigns it by key. Update
 * delivers the event on the next frame after a successful parse. The interface node also holds a
 * screen child, which DatabaseUserInterfaceScreens handles; in this class it falls through to
 * default.
 */
using Firebase.Database;
using UnityEngine;
using UnityEngine.Events;

public class DatabaseUserInterface : MonoBehaviour
{
    /// <summary>
    /// Set by UserInterfaceUpdate and consumed once per frame by Update.
    /// </summary>
    private bool _interface = false;
    public UnityEvent OnInterface;

    void Start()
    {
        StartListener_UserInterface();
    }

    void Update()
    {
        if (_interface)
        {
            _interface = false;
            OnInterface.Invoke();
        }
    }

    private void StartListener_UserInterface()
    {
        // Registered once at Start with the userID current at that moment.
        FirebaseDatabase.DefaultInstance.GetReference("userProfile/" + AppController.userID + "/interface")
            .ValueChanged += (object sender, ValueChangedEventArgs userInterface) =>
            {
                if (userInterface.DatabaseError != null)
                {
                    Debug.LogError(userInterface.DatabaseError.Message);
                    return;
                }
                UserInterfaceUpdate(userInterface.Snapshot);
            };
    }

    public void ReadUserInterface()
    {
        Debug.Log("ReadUserInterface");
        FirebaseDatabase.DefaultInstance.GetReference("userProfile/" + AppController.userID + "/interface").GetValueAsync()
            .ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    Debug.LogError(task.Exception);
                }
                else if (task.IsCompleted)
                {
                    DataSnapshot snapshot = task.Result;
                    UserInterfaceUpdate(snapshot);
                }
            }
            );
    }

    void UserInterfaceUpdate(DataSnapshot snapshot)
    {
        // Only these three flags are reset for each snapshot; the button flags and distanceText
        // keep their old values when their keys are missing.
        AppController.isPhoneshakeButtonAvailable = false;
        AppController.isPhoneshakeIconAvailable = false;
        AppController.isNewItemAvailable = false;

        if (snapshot.Children != null)
        {
            foreach (DataSnapshot item in snapshot.Children)
            {
                bool status = false;
                // The comparison is case-sensitive. A stored boolean true prints as "True" and
                // matches, while a string "true" or any other value gives false.
                if (string.Compare(item.Value.ToString(), "True") == 0)
                {
                    status = true;
                }
                else
                {
                    status = false;
                }

                switch (item.Key)
                {
                    case "Button-Quest":
                        // AppController.button_Quest is also set by DatabaseUserQuest, so
                        // whichever snapshot is handled last decides it.
                        AppController.button_Quest = status;
                        break;
                    case "Button-Settings":
                        AppController.button_Settings = status;
                        break;
                    case "Button-Items":
                        AppController.button_Items = status;
                        break;
                    case "Button-Wish":
                        AppController.button_Wish = status;
                        break;
                    case "Distance-Text":
                        AppController.distanceText = status;
                        break;
                    case "phoneshakeButton":
                        AppController.isPhoneshakeButtonAvailable = status;
                        break;
                    case "phoneshakeButtonText":
                        // This key stores the raw text instead of the parsed status.
                        AppController.phoneshakeText = item.Value.ToString();
                        break;
                    case "phoneshakeIcon":
                        AppController.isPhoneshakeIconAvailable = status;
                        break;
                    case "newItem":
                        AppController.isNewItemAvailable = status;
                        break;
                    default:
                        break;
                }
            }
            // Set after the loop even if no key matched, so OnInterface fires for any non-null
            // snapshot.
            _interface = true;
        }
        else
        {
            Debug.Log("User interface empty");
        }
    }
}

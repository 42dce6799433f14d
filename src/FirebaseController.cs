/*
 * Sets up Firebase Auth when the scene starts and tracks sign-in state. InitializeFirebase
 * publishes the default auth instance as AppController.auth for the other controllers, subscribes
 * to state and ID-token changes and may create a secondary app. It then marks Firebase as
 * initialized and raises OnInitialized. AuthStateChanged remembers the last user seen for each app
 * name; when a new user appears on the primary instance, it records the user ID and saves data.
 * IdTokenChanged refreshes the token unless a fetch started elsewhere is already running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Unity.Editor;
using UnityEngine.Events;

public class FirebaseController : MonoBehaviour
{
    protected Firebase.Auth.FirebaseAuth auth;
    protected Firebase.Auth.FirebaseAuth otherAuth;
    /// <summary>
    /// Holds the last user seen for each app, keyed by app name, so AuthStateChanged can tell a
    /// real change from a repeated event.
    /// </summary>
    protected Dictionary<string, FirebaseUser> userByAuth =
      new Dictionary<string, FirebaseUser>();
    private DatabaseReference databaseReference;
    private bool fetchingToken = false;
    private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
    public FirebaseUser localFirebaseUser;
    public UnityEvent OnInitialized;

    private AppOptions otherAuthOptions = new AppOptions
    {
        ApiKey = String.Empty,
        AppId = String.Empty,
        ProjectId = String.Empty
    };
    //------------------------------------------------------------

    private void Start()
    {
        InitializeFirebase();
    }
    // Initialize the Firebase authentication:
    public void InitializeFirebase()
    {
        auth = FirebaseAuth.DefaultInstance;
        AppController.auth = auth;
        auth.StateChanged += AuthStateChanged;
        auth.IdTokenChanged += IdTokenChanged;

        // The secondary app is created only when all three options are non-empty; if creation
        // throws, the error is logged and the primary setup carries on.
        if (otherAuthOptions != null &&
          !String.IsNullOrEmpty(otherAuthOptions.ApiKey) &&
          !String.IsNullOrEmpty(otherAuthOptions.AppId) &&
          !String.IsNullOrEmpty(otherAuthOptions.ProjectId))
        {
            try
            {
                otherAuth = FirebaseAuth.GetAuth(Firebase.FirebaseApp.Create(
                  otherAuthOptions, "Secondary"));
                otherAuth.StateChanged += AuthStateChanged;
                otherAuth.IdTokenChanged += IdTokenChanged;
            }
            catch (Exception)
            {
                Debug.Log("ERROR: Failed to initialize secondary authentication object.");
            }
        }

        AppController.firebaseInitialized = true;
        OnInitialized.Invoke();
        AuthStateChanged(this, null);
    }

    // Track state changes of the auth object.
    void AuthStateChanged(object sender, System.EventArgs eventArgs)
    {
        FirebaseAuth senderAuth = sender as FirebaseAuth;
        FirebaseUser user = null;
        // For any sender that is not a FirebaseAuth, user stays null.
        if (senderAuth != null) userByAuth.TryGetValue(senderAuth.App.Name, out user);

        // Only the primary instance is acted on; events from the secondary instance are looked up
        // but change nothing.
        if (senderAuth == auth && senderAuth.CurrentUser != user)
        {
            // A sign-in means a non-null current user that differs from the cached one; a change
            // from a cached user to null is a sign-out.
            bool signedIn = user != senderAuth.CurrentUser && senderAuth.CurrentUser != null;
            if (!signedIn && user != null)
            {
                Debug.Log("Signed out " + user.UserId);
            }


            user = senderAuth.CurrentUser;
            // The cache is updated on sign-out too, so a later sign-in by the same user counts as
            // a change again.
            userByAuth[senderAuth.App.Name] = user;

            if (signedIn)
            {
                Debug.Log("Signed in " + user.UserId);
                AppController.userID = user.UserId;
                localFirebaseUser = user;
                DataStorage.SaveAll();
            }




        }
    }

    // Track ID token changes.
    void IdTokenChanged(object sender, System.EventArgs eventArgs)
    {
        FirebaseAuth senderAuth = sender as FirebaseAuth;
        // Skipped while AppController.fetchingToken is set, so this refresh does not overlap the
        // fetch started by FirebaseAuthController.GetUserToken.
        if (senderAuth == auth && senderAuth.CurrentUser != null && !AppController.fetchingToken)
        {
            // Plain ContinueWith may run the continuation off the main thread; it only logs the
            // outcome.
            senderAuth.CurrentUser.TokenAsync(false).ContinueWith(
              task => Debug.Log(task.IsCompleted && !task.IsFaulted && !task.IsCanceled ? "Token refreshed" : "Token refresh failed"));
        }
    }
}

/*
 * Signs the player in to Firebase Auth by e-mail and password, by phone number or anonymously,
 * using the shared AppController.auth instance and the credentials held in AppController's static
 * fields. Each entry point builds a credential and either signs in or links it to the user who is
 * already signed in. Every asynchronous result returns on the main thread through
 * HandleSigninResult or HandleEmailLinkCredential. A successful sign-in stores the user ID, raises
 * OnLogin, saves data and fetches an ID token. Failures pass through LogTaskCompletion, which
 * fills AppController.errorCode and errorMessage before raising OnError. Phone sign-in takes two
 * calls: SigninWithPhone sends the code, then VerifyReceivedPhoneCode uses the stored verification
 * ID.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

using Firebase;
using Firebase.Auth;
using Firebase.Extensions;
using Firebase.Unity.Editor;

public class FirebaseAuthController : MonoBehaviour
{
    /// <summary>
    /// Set by the codeSent callback in SigninWithPhoneAsync and read by VerifyReceivedPhoneCode; it
    /// stays null until a code has been sent, so verifying earlier passes a null ID.
    /// </summary>
    private string phoneAuthVerificationId;

    /// <summary>
    /// OnLogin fires after a successful sign-in, OnError once per reported failure, and
    /// OnEmailLinking after any credential is linked, phone credentials included.
    /// </summary>
    public UnityEvent OnLogin;
    public UnityEvent OnError;
    public UnityEvent OnEmailLinking;

    /// <summary>
    /// Passed to VerifyPhoneNumber as the auto-retrieval timeout; 60000 ms is one minute.
    /// </summary>
    private uint phoneAuthTimeoutMs = 60000;

    public void Signin()
    {
        // MonoBehaviour.Invoke calls SigninCheck by name after one second, so renaming that method
        // silently stops sign-in.
        Invoke("SigninCheck", 1f);
    }

    public void SigninCheck()
    {
        // Length is read on all three fields, so each must be a non-null string; when all three
        // are empty the player signs in anonymously.
        if (AppController.email.Length > 0 || AppController.emailPassword.Length > 0 || AppController.phoneNumber.Length > 0)
        {
            // E-mail and phone are checked separately, so when both are filled in both flows
            // start, each reporting through its own callbacks.
            if (AppController.email.Length > 0 || AppController.emailPassword.Length > 0)
            {
                SigninWithEmail();
            }

            if (AppController.phoneNumber.Length > 0)
            {
                SigninWithPhone();
            }
        }
        else
        {
            SigninAnonymously();
        }
    }

    // Sign in anonymously with Firebase.
    public void SigninAnonymously()
    {
        // The returned task is discarded; callers learn the outcome only through the events that
        // HandleSigninResult raises.
        SigninAnonymouslyAsync();
    }

    // Sign in anonymously with Firebase.
    Task SigninAnonymouslyAsync()
    {
        Debug.Log("Attempting to sign anonymously...");

        return (AppController.auth.SignInAnonymouslyAsync().ContinueWithOnMainThread(HandleSigninResult));
    }

    public void SigninWithEmail()
    {
        SigninWithEmailAsync();
    }

    public void LinkEmail()
    {
        LinkEmailAsync();
    }

    public void SigninEmail()
    {
        SigninEmailAsync();
    }

    /// <summary>
    /// Assumes a user is signed in, because CurrentUser is dereferenced directly; linking keeps
    /// that user's ID and adds the e-mail login.
    /// </summary>
    public Task LinkEmailAsync()
    {
        Debug.Log("Link credential to user " + AppController.email);

        // These credentials can also be used to sign-in, or reauthenticate.
        Credential credential = EmailAuthProvider.GetCredential(AppController.email, AppController.emailPassword);
        return AppController.auth.CurrentUser.LinkWithCredentialAsync(credential).ContinueWithOnMainThread(HandleEmailLinkCredential);
    }

    public Task SigninEmailAsync()
    {
        Debug.Log(String.Format("Attempting to sign in as {0}...", AppController.email));

        Credential credential = EmailAuthProvider.GetCredential(AppController.email, AppController.emailPassword);
        return AppController.auth.SignInWithCredentialAsync(credential).ContinueWithOnMainThread(HandleSigninResult);
    }

    // Sign in with email/pass
    public Task SigninWithEmailAsync()
    {
        // When a user is already signed in, for example an anonymous one, the e-mail credential is
        // linked to that user, so the user ID and its stored data stay the same; otherwise this is
        // a plain sign-in.
        if (AppController.auth.CurrentUser != null)
        {
            Debug.Log("Attempting to link credential to user...");

            // These credentials can also be used to sign-in, or reauthenticate.
            Credential credential = EmailAuthProvider.GetCredential(AppController.email, AppController.emailPassword);
            return AppController.auth.CurrentUser.LinkWithCredentialAsync(credential).ContinueWithOnMainThread(HandleEmailLinkCredential);
        }
        else
        {
            Debug.Log(String.Format("Attempting to sign in as {0}...", AppController.email));

            Credential credential = EmailAuthProvider.GetCredential(AppController.email, AppController.emailPassword);
            return AppController.auth.SignInWithCredentialAsync(credential).ContinueWithOnMainThread(HandleSigninResult);
        }
    }

    // Sign in with phone
    public void SigninWithPhone()
    {
        SigninWithPhoneAsync();
    }

    public void SigninWithPhoneAsync()
    {
        // With a user signed in, VerifyReceivedPhoneCode links the phone credential to that user.
        if (AppController.auth.CurrentUser != null)
        {
            Debug.Log("Attempting to link credential to user...");
        }

        PhoneAuthProvider provider = PhoneAuthProvider.GetInstance(AppController.auth);
        // The country code and the number are joined with no separator and sent as they are; the
        // null argument is the force-resend token, so each call asks for a fresh code.
        provider.VerifyPhoneNumber(
          AppController.phoneCountryCode + AppController.phoneNumber, phoneAuthTimeoutMs, null,
          verificationCompleted: (credential) =>
          {
              // Auto-retrieval, or instant validation has succeeded (Android only).
              // There is no need to input the verification code.
              // `credential` can be used instead of calling GetCredential().
              Debug.Log("Phone Auth, auto-verification completed");
              // Signs in with the auto-retrieved credential through HandleSigninResult even when a
              // user is signed in, whereas VerifyReceivedPhoneCode links in that case.
              AppController.auth.SignInWithCredentialAsync(credential).ContinueWithOnMainThread(HandleSigninResult);
          },
          verificationFailed: (error) =>
          {
              Debug.Log("Phone Auth, verification failed: " + error);
              // The error code is cleared because this path supplies only a message, so OnError
              // listeners do not see a code left over from an earlier failure.
              AppController.errorCode = string.Empty;
              AppController.errorMessage = error;
              OnError.Invoke();
          },
          codeSent: (id, token) =>
          {
              // Kept for VerifyReceivedPhoneCode, which pairs it with the code the player enters.
              phoneAuthVerificationId = id;
              Debug.Log("Phone Auth, code sent");
          },
          codeAutoRetrievalTimeOut: (id) =>
          {
              Debug.Log("Phone Auth, auto-verification timed out");
          });
    }

    public void VerifyReceivedPhoneCode()
    {
        PhoneAuthProvider provider = PhoneAuthProvider.GetInstance(AppController.auth);
        Credential credential;

        // Needs AppController.phoneConfirmationCode to be set and a code to have been sent first,
        // since the credential is built from phoneAuthVerificationId.
        credential = provider.GetCredential(phoneAuthVerificationId, AppController.phoneConfirmationCode);
        if (AppController.auth.CurrentUser != null)
        {
            // Linked as the e-mail credential is, so the user ID stays.
            AppController.auth.CurrentUser.LinkWithCredentialAsync(credential).ContinueWithOnMainThread(HandleEmailLinkCredential);
        }
        else
        {
            AppController.auth.SignInWithCredentialAsync(credential).ContinueWithOnMainThread(HandleSigninResult);
        }
    }

    /// <summary>
    /// Linking only logs and raises OnEmailLinking; it does not set AppController.userID or raise
    /// OnLogin, because a linked credential keeps the same user.
    /// </summary>
    private void HandleEmailLinkCredential(Task authTask)
    {
        if (LogTaskCompletion(authTask, "Link Credential"))
        {
            OnEmailLinking.Invoke();
            DisplayDetailedUserInfo(AppController.auth.CurrentUser, 1);
        }
    }

    private void HandleSigninResult(Task<FirebaseUser> authTask)
    {
        Debug.Log(authTask + " Sign");
        if (LogTaskCompletion(authTask, "Sign-in"))
        {
            // The user ID is stored before OnLogin fires, so listeners and DataStorage.SaveAll
            // already see it.
            AppController.userID = authTask.Result.UserId;
            OnLogin.Invoke();
            DataStorage.SaveAll();
            GetUserToken();
        }
        else
        {
            Debug.Log("User is not SignIn");
        }
    }

    public void GetUserToken()
    {
        if (AppController.auth.CurrentUser == null)
        {
            Debug.Log("Not signed in, unable to get token.");
            return;
        }
        // The flag is raised while the fetch runs so that FirebaseController.IdTokenChanged skips
        // its own refresh; passing false returns the cached token unless it has expired.
        AppController.fetchingToken = true;
        AppController.auth.CurrentUser.TokenAsync(false).ContinueWithOnMainThread(HandleGetUserToken);
    }

    private void HandleGetUserToken(Task<string> authTask)
    {
        // Cleared before the result is checked, so a failed fetch does not leave token refreshes
        // suppressed.
        AppController.fetchingToken = false;
        if (LogTaskCompletion(authTask, "User token fetch"))
        {
            // Saved under the "Token" key so it survives a restart, and copied into
            // AppController.token for the running session.
            PlayerPrefs.SetString("Token", authTask.Result);
            PlayerPrefs.Save();
            AppController.token = authTask.Result;
        }
    }

    // Log the result of the specified task, returning true if the task
    // completed successfully, false otherwise.
    private bool LogTaskCompletion(Task task, string operation)
    {
        // Returns true only for a task that ran to completion; canceled and faulted tasks both
        // return false, and only faulted ones raise OnError.
        bool complete = false;
        if (task.IsCanceled)
        {
            Debug.Log(operation + " canceled.");
        }
        else if (task.IsFaulted)
        {
            Debug.Log(operation + " encounted an error.");
            // Flatten unwraps nested AggregateExceptions so each underlying error is reported;
            // OnError fires once per exception, with errorCode and errorMessage holding the values
            // of the exception being reported.
            foreach (Exception exception in task.Exception.Flatten().InnerExceptions)
            {
                string authErrorCode = "";
                Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
                if (firebaseEx != null)
                {
                    // FirebaseException codes are cast to AuthError to get a readable name, giving
                    // a prefix such as "AuthError.Name: "; other exceptions leave the prefix
                    // empty.
                    authErrorCode = String.Format("AuthError.{0}: ",
                      ((Firebase.Auth.AuthError)firebaseEx.ErrorCode).ToString());
                }
                Debug.Log(authErrorCode + exception.ToString());
                AppController.errorCode = authErrorCode;
                AppController.errorMessage = exception.ToString();
                OnError.Invoke();
            }
        }
        else if (task.IsCompleted)
        {
            Debug.Log(operation + " completed");
            complete = true;
        }
        return complete;
    }

    private void DisplayUserInfo(IUserInfo userInfo, int indentLevel)
    {
        // Two spaces per level, so indentLevel 1 indents by two spaces and a provider at level 2
        // by four.
        string indent = new String(' ', indentLevel * 2);
        var userProperties = new Dictionary<string, string> {
          {"Display Name", userInfo.DisplayName},
          {"Email", userInfo.Email},
          {"Photo URL", userInfo.PhotoUrl != null ? userInfo.PhotoUrl.ToString() : null},
          {"Provider ID", userInfo.ProviderId},
          {"User ID", userInfo.UserId}
        };
        foreach (var property in userProperties)
        {
            // Properties that are null or empty, such as a missing photo URL, are left out of the
            // log.
            if (!String.IsNullOrEmpty(property.Value))
            {
                Debug.Log(String.Format("{0}{1}: {2}", indent, property.Key, property.Value));
            }
        }
    }

    // Display additional user profile information.
    private void DisplayDetailedUserInfo(FirebaseUser user, int indentLevel)
    {
        DisplayUserInfo(user, indentLevel);
        Debug.Log("  Anonymous: " + user.IsAnonymous);
        Debug.Log("  Email Verified: " + user.IsEmailVerified);

        // Copied into a list only to count the entries; the loop enumerates ProviderData again.
        var providerDataList = new List<IUserInfo>(user.ProviderData);
        if (providerDataList.Count > 0)
        {
            Debug.Log("  Provider Data:");
            foreach (var providerData in user.ProviderData)
            {
                DisplayUserInfo(providerData, indentLevel + 1);
            }
        }
    }

    public void Signout()
    {
        // Signing out raises the auth StateChanged event, which
        // FirebaseController.AuthStateChanged handles.
        AppController.auth.SignOut();
    }
}

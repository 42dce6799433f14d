/*
 * These tests check sign-in through FirebaseController and FirebaseAuthController. They call the
 * game's public methods through Host.Call, advance time with Host.Frame or Host.Run, and then read
 * static AppController fields, PlayerPrefs, listener counts and the console log that EngineTest
 * captures. Phone codes are read back from the log line that the Firebase.Auth classes print when
 * a code is sent, which is how SentCode and WrongCode get their values.
 */
using Firebase.Auth;
using TMPro;
using UnityEngine;
using Xunit;

public class AuthTests : EngineTest
{
    [Fact]
    public void FirebaseControllerFollowsTheAuthStateAndRefreshesTheTokenUnlessAFetchIsUnderWay()
    {
        FirebaseController firebase = Make<FirebaseController>("AppController");
        int initialized = 0;
        firebase.OnInitialized.AddListener(() => initialized++);
        Host.Frame();
        Assert.Same(FirebaseAuth.DefaultInstance, AppController.auth);
        Assert.True(AppController.firebaseInitialized);
        Assert.Equal(1, initialized);

        // A token fetch of the sign-in controller is under way: no refresh of its own.
        AppController.fetchingToken = true;
        // With fetchingToken true, the auth state change that is picked up on the next frame must
        // set the user id without a token refresh of FirebaseController's own.
        Host.Call(() => AppController.auth.SignInAnonymouslyAsync());
        Host.Frame();
        string userId = AppController.auth.CurrentUser.UserId;
        Assert.Equal(userId, AppController.userID);
        Assert.Equal(userId, firebase.localFirebaseUser.UserId);
        Assert.Equal("true", PlayerPrefs.GetString("Authenticated"));
        Assert.DoesNotContain("Token refreshed", this.log.ToString());

        AppController.fetchingToken = false;
        // Signing out and in again with fetchingToken false is expected to log the old user's
        // sign-out and a token refresh.
        Host.Call(() => AppController.auth.SignOut());
        Host.Call(() => AppController.auth.SignInAnonymouslyAsync());
        Host.Frame();
        Assert.Contains("Signed out " + userId, this.log.ToString());
        Assert.Contains("Token refreshed", this.log.ToString());
    }

    [Fact]
    public void SignsInAnonymouslyThenLinksAnEmailAndAPhoneAndSignsInWithThem()
    {
        GameObject go = MakeAppController();
        FirebaseAuthController signin = go.GetComponent<FirebaseAuthController>();
        AppController app = go.GetComponent<AppController>();
        int logins = 0, linked = 0;
        signin.OnLogin.AddListener(() => logins++);
        signin.OnEmailLinking.AddListener(() => linked++);
        // MakeAppController wires OnInitialized to Signin, so 1.2 s is enough for initialisation,
        // anonymous sign-in and the token fetch. EngineTest.SignIn waits the same time.
        Host.Run(1.2f);
        string anonymous = AppController.auth.CurrentUser.UserId;
        Assert.Equal((1, anonymous), (logins, AppController.userID));
        // The fetched token is also expected to be stored in PlayerPrefs under "Token".
        Assert.Equal(AppController.token, PlayerPrefs.GetString("Token"));

        // The email is built from the user id, so each run uses a new address. Linking it must
        // raise OnEmailLinking once and keep the anonymous user id.
        string email = anonymous + "@example.org";
        app.SetEmail(email);
        app.SetEmailPassword("secret");
        Host.Call(signin.SigninWithEmail);
        Host.Frame();
        Assert.Equal((1, anonymous), (linked, AppController.userID));

        // Signed in: the code goes to the country code and number joined, and the phone is linked.
        string phone = anonymous.Substring(0, 9);
        app.SetPhoneCountryCode("+358");
        app.SetPhoneNumber(phone);
        Host.Call(signin.SigninWithPhone);
        // The code is sent to the country code and number joined with no separator. For example,
        // "+358" and "abcdefghi" give "+358abcdefghi".
        Assert.Contains(" sent to +358" + phone, this.log.ToString());
        app.SetPhoneConfirmationCode(this.SentCode());
        Host.Call(signin.VerifyReceivedPhoneCode);
        Host.Frame();
        // Linking the phone raises OnEmailLinking a second time, but no further OnLogin, and the
        // user stays the anonymous one.
        Assert.Equal((2, 1, anonymous), (linked, logins, AppController.auth.CurrentUser.UserId));

        Host.Call(signin.Signout);
        // Signing out and in with the stored email and password gives the second OnLogin on the
        // same user id, which shows that the link took hold.
        Host.Call(signin.SigninEmail);
        Host.Run(0.1f);
        Assert.Equal((2, anonymous), (logins, AppController.auth.CurrentUser.UserId));

        // Signed out, the linked phone signs in to the same user.
        Host.Call(signin.Signout);
        Host.Call(signin.SigninWithPhone);
        app.SetPhoneConfirmationCode(this.SentCode());
        Host.Call(signin.VerifyReceivedPhoneCode);
        Host.Run(0.1f);
        // A phone sign-in while signed out counts as a login (the third) but not as a link, so
        // linked stays at 2.
        Assert.Equal((3, 2, anonymous), (logins, linked, AppController.userID));
    }

    [Fact]
    public void AWrongPasswordOrCodeRaisesOnErrorOnceAndTheErrorScreenShowsIt()
    {
        GameObject go = SignIn();
        FirebaseAuthController signin = go.GetComponent<FirebaseAuthController>();
        AppController app = go.GetComponent<AppController>();
        // The error screen has a child "Texts" holding Title and then Text, the same layout that
        // EngineTest.MakeScreen builds, and ErrorScreen is expected to fill these two texts.
        GameObject screen = Make("Screen-Error");
        screen.AddComponent<ErrorScreen>();
        GameObject texts = Make("Texts", screen.transform);
        TMP_Text code = Make<TMP_Text>("Title", texts.transform);
        TMP_Text message = Make<TMP_Text>("Text", texts.transform);
        int errors = 0, linked = 0;
        signin.OnError.AddListener(() => errors++);
        signin.OnEmailLinking.AddListener(() => linked++);

        // Signed in anonymously, a wrong code links nothing and keeps the user.
        string anonymous = AppController.userID;
        app.SetPhoneCountryCode("+358");
        app.SetPhoneNumber("4000000");
        Host.Call(signin.SigninWithPhone);
        app.SetPhoneConfirmationCode(this.WrongCode());
        Host.Call(signin.VerifyReceivedPhoneCode);
        Host.Run(0.1f);
        Assert.Equal((1, 0, anonymous), (errors, linked, AppController.auth.CurrentUser.UserId));
        // The title is expected to be the error name followed by ": ", with nothing after it.
        Assert.Equal("AuthError.InvalidVerificationCode: ", code.text);

        errors = 0;
        app.SetEmail(AppController.userID + "@example.org");
        app.SetEmailPassword("secret");
        Host.Call(signin.LinkEmail);
        Host.Call(signin.Signout);
        app.SetEmailPassword("wrong");
        Host.Call(signin.SigninEmail);
        Host.Run(0.1f);
        // The email is first linked with "secret", so signing in again with "wrong" must give
        // exactly one OnError and leave no current user.
        Assert.Equal(1, errors);
        Assert.Equal("AuthError.WrongPassword: ", code.text);
        Assert.Contains("WrongPassword", message.text);
        Assert.Null(AppController.auth.CurrentUser);

        errors = 0;
        Host.Call(signin.SigninWithPhone);
        app.SetPhoneConfirmationCode(this.WrongCode());
        Host.Call(signin.VerifyReceivedPhoneCode);
        Host.Run(0.1f);
        Assert.Equal(1, errors);
        Assert.Equal("AuthError.InvalidVerificationCode: ", code.text);
        Assert.Null(AppController.auth.CurrentUser);

        // A number left empty fails its verification.
        errors = 0;
        app.SetPhoneCountryCode("");
        app.SetPhoneNumber("");
        Host.Call(signin.SigninWithPhone);
        Host.Frame();
        // With both phone fields empty, one frame is enough for the error. The title is expected
        // to be empty and the message to say that the number is empty.
        Assert.Equal((1, "", "The phone number is empty."), (errors, code.text, message.text));
    }

    // The code that the sign-in stand-in printed as sent.
    private string SentCode()
    {
        string text = this.log.ToString();
        int at = text.LastIndexOf("[Firebase.Auth] code ");
        // LastIndexOf takes the most recent code, so after several sends in one test the latest is
        // used. The code is the six characters after the marker.
        return text.Substring(at + "[Firebase.Auth] code ".Length, 6);
    }

    private string WrongCode()
    {
        // This always returns a six-digit code that differs from the one sent: "000000", unless
        // that was the code sent, in which case "000001".
        return this.SentCode() == "000000" ? "000001" : "000000";
    }
}

// Stand-in for Firebase Authentication, a sign-in service that is not rebuilt here: accounts live in
// memory for this process. Anonymous, e-mail and phone sign-in and linking; the phone code is
// printed instead of sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public enum AuthError
    {
        Failure = 1,
        /// <summary>
        /// Only these errors exist here, numbered one after another from 1, so ErrorCode values
        /// differ from the real AuthError, whose list is much longer.
        /// </summary>
        EmailAlreadyInUse,
        MissingEmail,
        MissingPassword,
        UserNotFound,
        WrongPassword,
        InvalidVerificationCode
    }

    public interface IUserInfo
    {
        string DisplayName { get; }
        string Email { get; }
        Uri PhotoUrl { get; }
        string ProviderId { get; }
        string UserId { get; }
    }

    public class Credential
    {
        internal string email;
        internal string password;
        internal string verificationId;
        internal string code;
    }

    public static class EmailAuthProvider
    {
        public static Credential GetCredential(string email, string password)
        {
            return new Credential { email = email, password = password };
        }
    }

    public class ForceResendingToken
    {
    }

    public class PhoneAuthProvider
    {
        // Verification id -> phone number and the code that was "sent".
        internal static readonly Dictionary<string, (string phone, string code)> sessions = new Dictionary<string, (string, string)>();

        public static PhoneAuthProvider GetInstance(FirebaseAuth auth)
        {
            return new PhoneAuthProvider();
        }

        public void VerifyPhoneNumber(string phoneNumber, uint autoVerifyTimeOutMs, ForceResendingToken forceResendingToken,
            Action<Credential> verificationCompleted, Action<string> verificationFailed,
            Action<string, ForceResendingToken> codeSent, Action<string> codeAutoRetrievalTimeOut)
        {
            if (string.IsNullOrEmpty(phoneNumber))
            {
                verificationFailed("The phone number is empty.");
                return;
            }
            // The timeout and resend token are ignored here, and neither verificationCompleted nor
            // codeAutoRetrievalTimeOut is ever called; the real provider can complete verification
            // on its own on Android and reports a timeout.
            string id = Guid.NewGuid().ToString("N");
            string code = Random.Shared.Next(0, 1000000).ToString("D6");
            sessions[id] = (phoneNumber, code);
            Console.WriteLine("[Firebase.Auth] code " + code + " sent to " + phoneNumber);
            codeSent(id, new ForceResendingToken());
        }

        public Credential GetCredential(string verificationId, string verificationCode)
        {
            return new Credential { verificationId = verificationId, code = verificationCode };
        }
    }

    public class FirebaseUser : IUserInfo
    {
        internal string token = Guid.NewGuid().ToString("N");
        internal readonly List<IUserInfo> providers = new List<IUserInfo>();

        internal FirebaseUser()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            this.UserId = new string(Enumerable.Range(0, 28).Select(i => chars[Random.Shared.Next(chars.Length)]).ToArray());
        }

        public string UserId { get; }
        public string DisplayName { get; internal set; }
        public string Email { get; internal set; }
        public Uri PhotoUrl { get; internal set; }
        public string ProviderId { get; internal set; } = "firebase";
        public bool IsAnonymous { get; internal set; } = true;
        public bool IsEmailVerified { get; internal set; }

        public IEnumerable<IUserInfo> ProviderData
        {
            get { return this.providers; }
        }

        public Task<string> TokenAsync(bool forceRefresh)
        {
            // Gives the same fixed random string for the user's whole life and ignores
            // forceRefresh; the real call returns a signed ID token that expires and is refreshed.
            return Task.FromResult(this.token);
        }

        // Adds the e-mail and password, or the phone number, of the credential to this user.
        public Task<FirebaseUser> LinkWithCredentialAsync(Credential credential)
        {
            if (credential.verificationId != null)
            {
                string phone = FirebaseAuth.VerifiedPhone(credential);
                if (phone == null)
                {
                    return FirebaseAuth.Fail(AuthError.InvalidVerificationCode);
                }
                FirebaseAuth.phoneUsers[phone] = this;
                this.IsAnonymous = false;
                // A number already held by another account is simply moved to this user here; the
                // real service refuses such a link with a credential-in-use error.
                this.providers.Add(new FirebaseUser { ProviderId = "phone", IsAnonymous = false });
                return Task.FromResult(this);
            }
            AuthError? error = FirebaseAuth.CheckEmailCredential(credential);
            if (error == null && FirebaseAuth.passwords.ContainsKey(credential.email))
            {
                error = AuthError.EmailAlreadyInUse;
            }
            if (error != null)
            {
                return FirebaseAuth.Fail(error.Value);
            }
            FirebaseAuth.passwords[credential.email] = (this, credential.password);
            this.Email = credential.email;
            this.IsAnonymous = false;
            this.providers.Add(new FirebaseUser { Email = credential.email, ProviderId = "password", IsAnonymous = false });
            return Task.FromResult(this);
        }
    }

    public class FirebaseAuth
    {
        private static readonly Dictionary<string, FirebaseAuth> instances = new Dictionary<string, FirebaseAuth>();
        internal static readonly Dictionary<string, (FirebaseUser user, string password)> passwords = new Dictionary<string, (FirebaseUser, string)>();
        internal static readonly Dictionary<string, FirebaseUser> phoneUsers = new Dictionary<string, FirebaseUser>();

        public event EventHandler StateChanged;
        public event EventHandler IdTokenChanged;

        private FirebaseAuth(FirebaseApp app)
        {
            this.App = app;
        }

        public static FirebaseAuth DefaultInstance
        {
            get { return GetAuth(FirebaseApp.DefaultInstance); }
        }

        public FirebaseApp App { get; }

        public FirebaseUser CurrentUser { get; private set; }

        public static FirebaseAuth GetAuth(FirebaseApp app)
        {
            if (!instances.TryGetValue(app.Name, out FirebaseAuth auth))
            {
                auth = instances[app.Name] = new FirebaseAuth(app);
            }
            return auth;
        }

        public Task<FirebaseUser> SignInAnonymouslyAsync()
        {
            return this.SignIn(new FirebaseUser());
        }

        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            if (credential.verificationId != null)
            {
                string phone = VerifiedPhone(credential);
                if (phone == null)
                {
                    return Fail(AuthError.InvalidVerificationCode);
                }
                if (!phoneUsers.TryGetValue(phone, out FirebaseUser phoneUser))
                {
                    phoneUser = phoneUsers[phone] = new FirebaseUser { ProviderId = "phone", IsAnonymous = false };
                }
                return this.SignIn(phoneUser);
            }
            AuthError? error = CheckEmailCredential(credential);
            if (error == null && !passwords.ContainsKey(credential.email))
            {
                error = AuthError.UserNotFound;
            }
            if (error == null && passwords[credential.email].password != credential.password)
            {
                error = AuthError.WrongPassword;
            }
            return error != null ? Fail(error.Value) : this.SignIn(passwords[credential.email].user);
        }

        public void SignOut()
        {
            this.SetUser(null);
        }

        private Task<FirebaseUser> SignIn(FirebaseUser user)
        {
            this.SetUser(user);
            return Task.FromResult(user);
        }

        private void SetUser(FirebaseUser user)
        {
            this.CurrentUser = user;
            this.StateChanged?.Invoke(this, EventArgs.Empty);
            this.IdTokenChanged?.Invoke(this, EventArgs.Empty);
        }

        // The phone number of a phone credential whose code is the one sent, else null.
        internal static string VerifiedPhone(Credential credential)
        {
            bool sent = PhoneAuthProvider.sessions.TryGetValue(credential.verificationId, out var session);
            return sent && session.code == credential.code ? session.phone : null;
        }

        internal static AuthError? CheckEmailCredential(Credential credential)
        {
            if (string.IsNullOrEmpty(credential.email))
            {
                return AuthError.MissingEmail;
            }
            // Only emptiness is checked here; the real service also rejects malformed e-mail
            // addresses and passwords shorter than six characters.
            if (string.IsNullOrEmpty(credential.password))
            {
                return AuthError.MissingPassword;
            }
            return null;
        }

        internal static Task<FirebaseUser> Fail(AuthError error)
        {
            return Task.FromException<FirebaseUser>(new FirebaseException((int)error, "The sign-in failed: " + error + "."));
        }
    }
}

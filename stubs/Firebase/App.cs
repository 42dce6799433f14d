// Stand-in for the Firebase app core: FirebaseApp, AppOptions, DependencyStatus, FirebaseException,
// and the editor extension that sets the database URL. Everything runs in this process.
using System;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    public class AppOptions
    {
        public string ApiKey { get; set; }
        public string AppId { get; set; }
        public string ProjectId { get; set; }
        public Uri DatabaseUrl { get; set; }
    }

    public class FirebaseApp
    {
        private static FirebaseApp defaultInstance;

        private FirebaseApp(AppOptions options, string name)
        {
            this.Options = options;
            this.Name = name;
        }

        public static FirebaseApp DefaultInstance
        {
            get { return defaultInstance ?? (defaultInstance = new FirebaseApp(new AppOptions(), "__FIRAPP_DEFAULT")); }
        }

        public string Name { get; }

        public AppOptions Options { get; }

        public static FirebaseApp Create(AppOptions options, string name)
        {
            return new FirebaseApp(options, name);
        }

        // Everything the stand-ins need is in this process.
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            // Always Available in this stub; the real call checks the platform's dependencies,
            // such as Google Play services on Android, and can report another status.
            return Task.FromResult(DependencyStatus.Available);
        }
    }

    public class FirebaseException : Exception
    {
        public FirebaseException(int errorCode, string message) : base(message)
        {
            this.ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string databaseUrl)
        {
            app.Options.DatabaseUrl = new Uri(databaseUrl);
        }

        public static void SetEditorDatabaseUrl(this FirebaseApp app, Uri databaseUrl)
        {
            app.Options.DatabaseUrl = databaseUrl;
        }
    }
}

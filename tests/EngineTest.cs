using System;
using System.IO;
using Firebase.Auth;
using UnityEngine;
using Xunit;

// The engine stand-in is static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene, signed out, with its own PlayerPrefs file.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected static readonly string prefsPath = Path.Combine(Path.GetTempPath(), "game-tests-playerprefs.txt");

    private readonly TextWriter console = Console.Out;
    protected readonly StringWriter log = new StringWriter();

    protected EngineTest()
    {
        Console.SetOut(this.log);
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefsPath);
        Host.Reset();
        FirebaseAuth.DefaultInstance.SignOut();
        AppController.userID = string.Empty;
        AppController.token = string.Empty;
        AppController.email = string.Empty;
        AppController.emailPassword = string.Empty;
        AppController.phoneNumber = string.Empty;
    }

    public void Dispose()
    {
        Host.Reset();
        Console.SetOut(this.console);
    }

    /// <summary>
    /// The start-up object as the scene has it, with FirebaseController.OnInitialized -> Signin.
    /// </summary>
    protected static GameObject MakeAppController()
    {
        GameObject go = Make("AppController");
        go.AddComponent<AppController>();
        FirebaseController firebase = go.AddComponent<FirebaseController>();
        FirebaseAuthController signin = go.AddComponent<FirebaseAuthController>();
        firebase.OnInitialized.AddListener(signin.Signin);
        return go;
    }

    /// <summary>
    /// Starts the scene and signs in anonymously through FirebaseAuthController.
    /// </summary>
    protected static GameObject SignIn()
    {
        GameObject go = MakeAppController();
        Host.Run(1.2f);
        Assert.NotEmpty(AppController.token);
        return go;
    }

    protected static GameObject Make(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent);
        return go;
    }

    protected static T Make<T>(string name, Transform parent = null) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }
}

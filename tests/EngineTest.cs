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

    protected EngineTest()
    {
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

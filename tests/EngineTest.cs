using System;
using System.Collections.Generic;
using System.IO;
using Firebase.Auth;
using Firebase.Database;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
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

    /// <summary>
    /// Writes as the game server would.
    /// </summary>
    protected static void Server(string path, object value)
    {
        FirebaseDatabase.DefaultInstance.RootReference.UpdateChildrenAsync(new Dictionary<string, object> { { path, value } });
    }

    /// <summary>
    /// A menu button: child 0 the sprite (collider, renderer, label as its child 0), child 1 "Children".
    /// </summary>
    protected static Button MakeButton(string name, Transform parent)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<Animator>();
        go.AddComponent<TargetJoint2D>();
        GameObject sprite = Make("Sprite", go.transform);
        sprite.AddComponent<CircleCollider2D>();
        sprite.AddComponent<SpriteRenderer>();
        Make<TMP_Text>("Label", sprite.transform);
        Make("Children", go.transform);
        return go.AddComponent<Button>();
    }

    /// <summary>
    /// A menu level: child 0 the nodes (each with its target), child 1 the buttons.
    /// </summary>
    protected static InterfaceLevelController MakeLevel(Transform parent, params string[] buttons)
    {
        GameObject level = Make("Level", parent);
        level.AddComponent<Animator>();
        GameObject nodes = Make("Nodes", level.transform);
        GameObject row = Make("Buttons", level.transform);
        foreach (string name in buttons)
        {
            Make("Target", Make("Node", nodes.transform).transform).transform.localPosition = new Vector3(0f, 2f, 0f);
            MakeButton(name, row.transform);
        }
        return level.AddComponent<InterfaceLevelController>();
    }

    /// <summary>
    /// An inactive screen: an Image, child 0 with the title and text, and a third child.
    /// </summary>
    protected static GameObject MakeScreen(string name, Transform parent)
    {
        GameObject screen = Make(name, parent);
        screen.AddComponent<Image>();
        GameObject texts = Make("Texts", screen.transform);
        Make<TMP_Text>("Title", texts.transform);
        Make<TMP_Text>("Text", texts.transform);
        Make("Extra", screen.transform);
        Make("Lock", screen.transform);
        screen.SetActive(false);
        return screen;
    }

    protected static string ScreenText(GameObject screen, int index)
    {
        return screen.transform.GetChild(0).GetChild(index).GetComponent<TMP_Text>().text;
    }

    /// <summary>
    /// An InterfaceController with the objects it shows and hides.
    /// </summary>
    protected static InterfaceController MakeInterfaceController(GameObject questButton = null)
    {
        InterfaceController ui = Make<InterfaceController>("Interface");
        ui.button_Items = Make("Button-Items");
        ui.button_Settings = Make("Button-Settings");
        ui.button_Wish = Make("Button-Wish");
        ui.button_Quest = questButton ?? Make("Button-Quest");
        ui.distanceText = Make("Distance-Text");
        ui.panelPhoneshakeIcon = Make("Phoneshake-Icon");
        ui.newItem = Make("New-Item");
        ui.img1 = Make<Image>("Image1");
        ui.img2 = Make<Image>("Image2");
        ui.phoneshakeText = Make<TMP_Text>("Phoneshake-Text");
        return ui;
    }
}

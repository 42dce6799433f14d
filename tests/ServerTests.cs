/*
 * Puts values into server paths, steps the host and checks how the database readers carry them
 * into AppController statics and into the halo, temperature, interface flags, screen panel, quest
 * levels and score. The constructor signs in first and keeps the user's profile path, so each
 * per-user path is the profile plus a key. Node builds the nested key-value maps stored as server
 * data, such as a quest with its Steps map.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ServerTests : EngineTest
{
    private readonly string profile;

    public ServerTests()
    {
        SignIn();
        // The trailing slash lets the tests append keys directly.
        this.profile = "userProfile/" + AppController.userID + "/";
    }

    private static Dictionary<string, object> Node(params (string key, object value)[] children)
    {
        Dictionary<string, object> node = new Dictionary<string, object>();
        foreach (var child in children)
        {
            // A repeated key keeps its last value.
            node[child.key] = child.value;
        }
        return node;
    }

    [Fact]
    public void TargetLocationTurnsTheHaloAndShowsDistanceAndTemperature()
    {
        DatabaseTargetLocation target = Make<DatabaseTargetLocation>("Database");
        int raised = 0;
        target.OnTargetLocation.AddListener(() => raised++);

        // A globe: the player's and the target's places are their child at local up.
        HaloController halo = Make<HaloController>("Halo");
        halo.player = Make("Player");
        GameObject place = Make("Player-Place", halo.player.transform);
        // Each place sits one unit up from its globe object, where the coordinates put it.
        place.transform.localPosition = new Vector3(0f, 1f, 0f);
        halo.pointer = Make("Pointer", place.transform);
        halo.target = Make("Target");
        Make("Target-Place", halo.target.transform).transform.localPosition = new Vector3(0f, 1f, 0f);
        halo.mainInterface = (RectTransform)Make("Main-Interface").transform;
        halo.haloCone = new[] { Make<Image>("Cone1"), Make<Image>("Cone2") };
        halo.thinLine = (RectTransform)Make("Thin-Line").transform;
        halo.distanceText = Make<TMP_Text>("Distance");
        halo.compassImage = Make<Image>("Compass");
        TemperatureIndicator temperature = Make<TemperatureIndicator>("Temperature");
        temperature.colourPanel = Make<SpriteRenderer>("Panel");
        temperature.temperatureText = Make<TMP_Text>("Degrees");
        temperature.temperatureColours.colorKeys = new[] { new GradientColorKey(new Color(0f, 0f, 0f, 1f), 0f), new GradientColorKey(Color.white, 1f) };

        AppController.currentLatitude = 10f;
        AppController.currentLongitude = 24f;
        AppController.trueHeading = 30f;
        // The target lies one degree north of the player at the same longitude. The server
        // distance 0.25 is shown as 250m, and the radius of 20 leaves the player outside it.
        Server(this.profile + "targetLocation", Node(("lat", 11), ("lon", 24), ("radius", 20), ("temperature", 37), ("distance", 0.25)));
        Host.Run(5f);
        Assert.Equal(1, raised);
        Assert.Equal((11f, 24f, 20f, 37f, 0.25f), (AppController.targetLatitude, AppController.targetLongitude, AppController.targetRadius, AppController.temperature, AppController.targetDistanceRemote));
        Assert.Equal("250m", halo.distanceText.text);
        // The distance worked out locally from the coordinates differs from the server's 0.25 and
        // lands near 1099.
        Assert.InRange(halo.targetDistanceLocal, 1098f, 1100f);
        // Outside the radius the cones stay empty and the thin line shows.
        Assert.Equal(0f, halo.haloCone[0].fillAmount);
        Assert.True(halo.thinLine.gameObject.activeSelf);
        // One degree north lies along the pointer's local -x: a turn of 270 about its up.
        Assert.InRange(halo.angleToTarget, 269.5f, 270.5f);
        Assert.InRange(halo.mainInterface.localEulerAngles.z, 209.5f, 210.5f);
        // The compass follows the 30-degree heading exactly.
        Assert.Equal(30f, halo.compassImage.rectTransform.localEulerAngles.z, 3);
        Assert.Equal("37<sup>O</sup>", temperature.temperatureText.text);
        // The gradient runs from black to white, and 37 degrees reads it at 0.37, giving a red of
        // 0.37.
        Assert.Equal(0.37f, temperature.colourPanel.color.r, 3);

        // Turning the phone across north turns the halo the short way.
        AppController.trueHeading = 350f;
        Host.Frame();
        // One frame after the heading goes from 30 to 350, the halo sits between 205 and 210. It
        // moved a little from 210 instead of sweeping round the long way.
        Assert.InRange(halo.mainInterface.localEulerAngles.z, 205f, 210f);

        // Within 10 the cones fill and the thin line goes.
        Server(this.profile + "targetLocation/lat", 10.005);
        Host.Frame();
        Assert.True(halo.haloCone[1].fillAmount > 0f);
        Assert.False(halo.thinLine.gameObject.activeSelf);

        // No target: the cones empty and the text blank.
        Server(this.profile + "targetLocation/lat", 0);
        Host.Call(target.ReadTargetLocation);
        Host.Run(0.1f);
        Assert.Equal((0f, 0f, ""), (halo.haloCone[0].fillAmount, halo.haloCone[1].fillAmount, halo.distanceText.text));
    }

    [Fact]
    public void InterfaceFlagsShowAndHideTheButtonsAndThePhoneshake()
    {
        Make<DatabaseUserInterface>("Database");
        InterfaceController ui = MakeInterfaceController();
        EventSystem events = Make<EventSystem>("EventSystem");
        Phoneshake shake = Make("Phoneshake").AddComponent<Phoneshake>();
        shake.gameObject.AddComponent<Animator>();
        shake.eventSystem = events;

        // Flags arrive as bools or strings, and both "True" and "true" count as on.
        Server(this.profile + "interface", Node(("Button-Quest", true), ("Button-Wish", "True"), ("Button-Items", false),
            ("Distance-Text", true), ("phoneshakeButton", false), ("phoneshakeButtonText", "Shake it"), ("phoneshakeIcon", true), ("newItem", "true")));
        Host.Frame();
        Assert.Equal((true, true, false, true, true, false), (ui.button_Quest.activeSelf, ui.button_Wish.activeSelf, ui.button_Items.activeSelf,
            ui.distanceText.activeSelf, ui.panelPhoneshakeIcon.activeSelf, ui.newItem.activeSelf));
        // With phoneshakeButton off, img1 is half transparent and the phoneshake Animator is not
        // Ready.
        Assert.Equal(0.5f, ui.img1.color.a);
        Assert.Equal("Shake it", ui.phoneshakeText.text);
        Assert.False(shake.GetComponent<Animator>().GetBool("Ready"));

        Server(this.profile + "interface/phoneshakeButton", true);
        Host.Frame();
        // Turning phoneshakeButton on makes img2 opaque and sets Ready.
        Assert.Equal(1f, ui.img2.color.a);
        Assert.True(shake.GetComponent<Animator>().GetBool("Ready"));

        // An absent key: the button keeps its state, the phoneshake flags fall to off.
        Server(this.profile + "interface/Button-Quest", null);
        Server(this.profile + "interface/phoneshakeIcon", null);
        Host.Frame();
        Assert.True(ui.button_Quest.activeSelf);
        Assert.False(ui.panelPhoneshakeIcon.activeSelf);
    }

    [Fact]
    public void AScreenFromTheServerOpensWithItsTitleAndTextAndNotWithoutText()
    {
        DatabaseUserInterfaceScreens screens = Make<DatabaseUserInterfaceScreens>("Database");
        PanelScreens panel = Make<PanelScreens>("Panel-Screens");
        panel.gameObject.AddComponent<Animator>();
        panel.maskingPanel = Make("Mask");
        panel.screen_Wish = MakeScreen("Screen-Wish", panel.transform);
        panel.screen_Quest = MakeScreen("Screen-Quest", panel.transform);
        Make<AppController>("AppController");
        // Each screen read from the server is handed to the panel's update check.
        screens.OnUserInterfaceScreens.AddListener(panel.ChekForUpdates);

        Server(this.profile + "interface/screen", Node(("id", "Screen-Quest"), ("title", "Quest")));
        Host.Run(0.1f);
        // A screen with no text does not open.
        Assert.False(panel.screen_Quest.activeSelf);

        // The quest screen without text left no request behind: the wish screen opens alone.
        Server(this.profile + "interface/screen", Node(("id", "Screen-Wish"), ("title", "Wish"), ("text", "Make a wish")));
        Host.Run(0.1f);
        Assert.Equal((true, false), (panel.screen_Wish.activeSelf, panel.screen_Quest.activeSelf));
        Assert.Equal(("Wish", "Make a wish"), (ScreenText(panel.screen_Wish, 0), ScreenText(panel.screen_Wish, 1)));
        // The masking panel shows along with the opened screen.
        Assert.True(panel.maskingPanel.activeSelf);

        Host.Call(panel.Off);
        Host.Frame();
        // Off hides the mask after one frame.
        Assert.False(panel.maskingPanel.activeSelf);
    }

    [Fact]
    public void QuestsBuildALevelEachWithOneButtonAStepLockedBeforeTheCurrentAndHiddenAfter()
    {
        DatabaseUserQuest quests = Make<DatabaseUserQuest>("Database");
        Make<AppController>("AppController");
        GameObject questButton = Make("Button-Quest");
        questButton.AddComponent<Animator>();
        Make("Sprite", questButton.transform);
        Make("Children", questButton.transform);
        InterfaceController ui = MakeInterfaceController(questButton);
        ui.databaseUserQuest = quests;
        ui.questScreen = MakeScreen("Screen-Quest", null);
        GameObject prefabs = Make("Prefabs");
        // The templates sit under an inactive parent, so none of them shows in the scene.
        prefabs.SetActive(false);
        ui._level = MakeLevel(prefabs.transform).gameObject;
        ui._node = Make("Node", prefabs.transform);
        Make("Target", ui._node.transform);
        ui._button = MakeButton("Button-Step", prefabs.transform).gameObject;
        // Each quest read goes to BuildQuest, which builds its level under Button-Quest's
        // Children.
        quests.OnUserQuest.AddListener(ui.BuildQuest);

        Server("Quests/q1", Node(("Title", "Lost keys"), ("Text", "Find them"), ("createdBy", "server"),
            ("Steps", Node(("0", Node(("Name", "Park"), ("Text", "Look in the park"))), ("1", Node(("Name", "Cafe"), ("Text", "Ask at the cafe"))), ("2", Node(("Name", "Home"), ("Text", "Go home")))))));
        Server("Quests/q2", Node(("Title", "Lost cat"), ("Steps", Node(("0", Node(("Name", "Yard"), ("Text", "Look in the yard")))))));
        // q1's current step is 1 of 3, and q2's is 0 of 1.
        Server(this.profile + "inventory/quests/current", Node(("0", Node(("id", "q1"), ("step", 1))), ("1", Node(("id", "q2"), ("step", 0)))));
        Host.Run(1.2f);
        // A rebuild replaces every old level.
        Host.Call(quests.ReadUserQuest);
        // The second read rebuilds everything, yet Children still holds exactly one level per
        // quest.
        Host.Run(1.2f);

        Assert.Equal(2, quests.currentQuests.Count);
        CurrentQuest quest = quests.currentQuests[0];
        Assert.Equal(("q1", 1, "Lost keys", "Find them", "server", 3), (quest.name, quest.step, quest.title, quest.text, quest.createdBy, quest.steps.Count));
        Assert.Equal(2, questButton.transform.GetChild(1).childCount);
        Transform level = questButton.transform.GetChild(1).GetChild(0);
        // The level has one node per step.
        Assert.Equal(3, level.GetChild(0).childCount);
        Button[] steps = { level.GetChild(1).GetChild(0).GetComponent<Button>(), level.GetChild(1).GetChild(1).GetComponent<Button>(), level.GetChild(1).GetChild(2).GetComponent<Button>() };
        // Only the current step is available.
        Assert.Equal((false, true, false), (steps[0].isAvailable, steps[1].isAvailable, steps[2].isAvailable));
        // Steps before the current one stay visible but locked, and steps after it are hidden.
        Assert.Equal((true, true, false), (steps[0].gameObject.activeSelf, steps[1].gameObject.activeSelf, steps[2].gameObject.activeSelf));
        Assert.Same(ui.questScreen, steps[1].targetScreen);
        Assert.Equal(("Cafe", "Ask at the cafe"), (steps[1].targetScreenTitle, steps[1].targetScreenText));
        // The step's label is its button's first grandchild text.
        Assert.Equal("Cafe", steps[1].transform.GetChild(0).GetChild(0).GetComponent<TMP_Text>().text);

        // The second quest counts its steps from 0: its first step is the current one.
        Button yard = questButton.transform.GetChild(1).GetChild(1).GetChild(1).GetChild(0).GetComponent<Button>();
        Assert.Equal((true, true), (yard.isAvailable, yard.gameObject.activeSelf));
    }

    [Fact]
    public void TheScoreShowsWithAMetricPrefixAndRaisesOnScoreUpWhenItChangesAfterTheFirstLoad()
    {
        // Clearing the stored score makes the first load start from empty.
        AppController.orValue = string.Empty;
        Make<DatabaseUserStats>("Database");
        OrIndicator score = Make<OrIndicator>("Score");
        TMP_Text text = score.gameObject.AddComponent<TMP_Text>();
        score.gameObject.AddComponent<Animator>();
        int ups = 0;
        score.OnScoreUp.AddListener(() => ups++);
        Host.Frame();

        List<string> shown = new List<string>();
        foreach (object value in new object[] { 999, 1234, 12345, 123456, 1234567, "123456789012345678901" })
        {
            Server(this.profile + "stats/score", value);
            Host.Frame();
            shown.Add(text.text);
        }
        // Numbers of 1000 or more keep three significant digits with a k or M prefix, and a
        // 21-digit value is shown as Too big to show.
        Assert.Equal(new[] { "999", "1.23k", "12.3k", "123k", "1.23M", "Too big to show" }, shown);
        // The full value is still stored even when it can't be shown.
        Assert.Equal("123456789012345678901", AppController.orValue);
        // Of the six loads, four raise OnScoreUp.
        Assert.Equal(4, ups);
    }
}

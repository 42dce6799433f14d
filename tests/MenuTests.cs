/*
 * Drives a menu of nested button levels, a ring, a screen panel and several touch components
 * through the engine host, reading Animator flags, transforms and events after each step. The
 * constructor builds one scene that every test shares. It has a two-button top level, a sub-level
 * under Button-Quest whose two steps both open the quest screen, and the ring, the menu and the
 * panel. It then runs half a second so the levels settle before any assertion. Click, Pinch and
 * Finger fake input frame by frame, and Is reads one bool flag from a button's Animator.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuTests : EngineTest
{
    private readonly InterfaceController ui;
    private readonly InterfaceLevelController top;
    private readonly InterfaceLevelController sub;
    private readonly Button quest;
    private readonly Button info;
    private readonly Button stepA;
    private readonly Button stepB;
    private readonly RingInterface ring;
    private readonly Animator menu;
    private readonly PanelScreens panel;

    // The top level under "OrbInterface-Buttons" (Button-Quest, Button-Info), Button-Quest's own
    // level (Step-A, Step-B, both opening the quest screen), the ring, the menu and the screens.
    public MenuTests()
    {
        Make<AppController>("AppController");
        this.ui = MakeInterfaceController();
        this.top = MakeLevel(Make("OrbInterface-Buttons").transform, "Button-Quest", "Button-Info");
        // A level's child 1 holds its buttons in order, and child 0 holds their nodes, which the
        // 180-degree check reads.
        this.quest = this.top.transform.GetChild(1).GetChild(0).GetComponent<Button>();
        this.info = this.top.transform.GetChild(1).GetChild(1).GetComponent<Button>();
        // The sub-level is built inside Button-Quest's child 1, so it hangs off the quest button
        // and fans out around it.
        this.sub = MakeLevel(this.quest.transform.GetChild(1), "Step-A", "Step-B");
        this.stepA = this.sub.transform.GetChild(1).GetChild(0).GetComponent<Button>();
        this.stepB = this.sub.transform.GetChild(1).GetChild(1).GetComponent<Button>();
        this.panel = Make<PanelScreens>("Panel-Screens");
        this.panel.gameObject.AddComponent<Animator>();
        this.panel.maskingPanel = Make("Mask");
        this.panel.screen_Wish = MakeScreen("Screen-Wish", this.panel.transform);
        this.panel.screen_Quest = MakeScreen("Screen-Quest", this.panel.transform);
        foreach (Button step in new[] { this.stepA, this.stepB })
        {
            step.targetScreen = this.panel.screen_Quest;
            step.targetScreenTitle = step.name;
            step.targetScreenText = "Go to " + step.name;
        }
        // Only Step-A is available, so later Step-A opens its screen in the active colour and
        // Step-B opens it in the unlocked colour with the screen's child 2 shown.
        this.stepA.isAvailable = true;
        this.ring = Make<RingInterface>("Ring");
        this.ring.gameObject.AddComponent<Animator>();
        // The ring counts the buttons under this container, which the third test expects to be 2.
        this.ring.buttons = this.top.transform.GetChild(1);
        this.menu = Make<Animator>("Button-Interface");
        this.menu.gameObject.AddComponent<ButtonInterface>();
        Host.Run(0.5f);
    }

    private static bool Is(Button button, string flag)
    {
        return button.GetComponent<Animator>().GetBool(flag);
    }

    private static void Click(Button button)
    {
        // A click is faked by sending the mouse-up-as-button message to the button's GameObject
        // inside Host.Call.
        Host.Call(() => button.gameObject.SendMessage("OnMouseUpAsButton"));
    }

    /// <summary>
    /// Both fingers start 100 apart, at x 500 and 600, and the second then moves so the gap becomes
    /// newGap. For example, 50 halves the gap and pinches in, 200 doubles it, and 100.1 barely
    /// changes it.
    /// </summary>
    private static void Pinch(float newGap)
    {
        Input.touches = new[] { Finger(TouchPhase.Began, 500f), Finger(TouchPhase.Began, 600f) };
        Host.Frame();
        Input.touches = new[] { Finger(TouchPhase.Stationary, 500f), Finger(TouchPhase.Moved, 500f + newGap) };
        Host.Frame();
        // Clearing the touches keeps later frames from seeing the fingers still down.
        Input.touches = new Touch[0];
    }

    private static Touch Finger(TouchPhase phase, float x, float y = 900f)
    {
        // Only phase and position are set, with y 900 unless a test gives another height.
        return new Touch { phase = phase, position = new Vector2(x, y) };
    }

    [Fact]
    public void ClicksOpenAndCloseLevelsAndALeafOpensItsScreen()
    {
        // Two visible top buttons sit on the outer ring, at their nodes 180 degrees apart.
        Assert.True(Is(this.quest, "Outher") && Is(this.info, "Outher"));
        // Siblings holds the button count of the level, so two buttons get nodes spread 360/2 =
        // 180 degrees apart.
        Assert.Equal(2, this.quest.GetComponent<Animator>().GetInteger("Siblings"));
        Assert.Equal(180f, this.top.transform.GetChild(0).GetChild(1).localEulerAngles.z, 3);
        // Info's joint target sits at y -2, on the far side of the centre from an unturned node.
        Assert.Equal(-2f, this.info.GetComponent<TargetJoint2D>().target.y, 3);
        Assert.True(Is(this.stepA, "Hide"));
        Assert.Equal(AppController.colour_unlocked.g, this.info.transform.GetChild(0).GetComponent<SpriteRenderer>().color.g, 1);
        // The counters count the ring's up and down events and the quest button's OnClick raises.
        int ups = 0, downs = 0, clicks = 0;
        this.ring.OnInterfaceUp.AddListener(() => ups++);
        this.ring.OnInterfaceDown.AddListener(() => downs++);
        this.quest.OnClick.AddListener(() => clicks++);

        // An outer button without a screen collapses up; its level fans out around it.
        Click(this.quest);
        Assert.True(Is(this.info, "Hide") && !Is(this.quest, "Outher"));
        Assert.True(ups == 1 && this.ring.GetComponent<Animator>().GetBool("UP"));
        // The wait lets the sub-level fan out, and quest's joint target moves to y 0 at the
        // centre.
        Host.Run(0.3f);
        Assert.True(Is(this.stepA, "Outher") && !Is(this.stepA, "Hide"));
        Assert.Equal(0f, this.quest.GetComponent<TargetJoint2D>().target.y);

        // The centred button fans its siblings out and the ring goes down.
        Click(this.quest);
        Assert.True(Is(this.info, "Outher") && !Is(this.info, "Hide"));
        Assert.True(downs == 1 && this.ring.GetComponent<Animator>().GetBool("DOWN"));

        // A leaf opens its screen, tinted by its state, and hides the menu.
        Click(this.quest);
        Host.Run(0.3f);
        GameObject screen = this.panel.screen_Quest;
        Click(this.stepA);
        Assert.True(screen.activeSelf);
        Assert.Equal(("Step-A", "Go to Step-A"), (ScreenText(screen, 0), ScreenText(screen, 1)));
        Assert.Equal(AppController.colour_active, screen.GetComponent<Image>().color);
        // Child 2 of the screen stays hidden for an available step and shows for Step-B, which is
        // not available.
        Assert.False(screen.transform.GetChild(2).gameObject.activeSelf);
        Assert.True(this.panel.GetComponent<Animator>().GetBool("ON"));
        Assert.False(this.menu.GetBool("ON"));
        // Opening a leaf's screen puts Button-Quest back on the outer ring.
        Assert.True(Is(this.quest, "Outher"));
        Click(this.stepB);
        Assert.Equal(AppController.colour_unlocked, screen.GetComponent<Image>().color);
        Assert.True(screen.transform.GetChild(2).gameObject.activeSelf);
        // isInfo takes precedence, and the info colour replaces the unlocked one for the same
        // step.
        this.stepB.isInfo = true;
        Click(this.stepB);
        Assert.Equal(AppController.colour_info, screen.GetComponent<Image>().color);
        // Only the three clicks on Button-Quest count, so the leaf clicks don't raise its OnClick.
        Assert.Equal(3, clicks);
    }

    [Fact]
    public void PinchDownGoesToTheOrbInterfaceAndPinchUpClicksTheCentreAndGoesBack()
    {
        int toOrb = 0, toMain = 0, checks = 0;
        this.ui.OnToOrbInterface.AddListener(() => toOrb++);
        this.ui.OnToMainInterface.AddListener(() => toMain++);
        this.ui.OnCheckQuest.AddListener(() => checks++);
        AppController.button_Quest = false;

        // A finger that only jitters is no pinch.
        Pinch(100.1f);
        // A gap of 100.1 against the starting 100 raises no event.
        Assert.Equal(0, toOrb);
        // Shrinking the gap to 50 moves to the orb interface.
        Pinch(50f);
        Assert.True(toOrb > 0 && this.ui.isOrbInterface);

        // Button-Quest is centred first, so the outward pinch to 200 clicks it. Its siblings fan
        // out again, the ring goes down, and the interface returns to main with one quest check.
        Click(this.quest);
        Host.Run(0.3f);
        Pinch(200f);
        Assert.True(Is(this.info, "Outher") && !Is(this.info, "Hide"));
        Assert.True(this.ring.GetComponent<Animator>().GetBool("DOWN"));
        Assert.Equal((1, 1, false), (toMain, checks, this.ui.isOrbInterface));
    }

    [Fact]
    public void RingCountsButtonsPanelsShowTheMenuAndHighlighterMarksOverlaps()
    {
        Host.Run(0.6f);
        // The extra 0.6 seconds give the ring time to count the two visible top buttons.
        Assert.Equal(2, this.ring.GetComponent<Animator>().GetInteger("ActiveButtons"));

        // A top-level button with a screen opens it, hides the menu and raises OnClick.
        int clicks = 0;
        this.info.targetScreen = this.panel.screen_Wish;
        this.info.OnClick.AddListener(() => clicks++);
        Click(this.info);
        Assert.Equal((true, 1, false), (this.panel.screen_Wish.activeSelf, clicks, this.menu.GetBool("ON")));
        // Turning the panel off shows the menu again.
        Host.Call(this.panel.Off);
        Assert.True(this.menu.GetBool("ON"));

        ScreenController screen = Make<ScreenController>("Screen");
        int enabled = 0;
        screen.OnBecameEnable.AddListener(() => enabled++);
        // The first frame after creation raises OnBecameEnable once.
        Host.Frame();
        Host.Call(screen.Off);
        // Off keeps the screen active through 0.9 seconds and deactivates it by 1.1.
        Host.Run(0.9f);
        Assert.True(screen.gameObject.activeSelf);
        Host.Run(0.2f);
        Assert.False(screen.gameObject.activeSelf);
        screen.gameObject.SetActive(true);
        // Re-enabling the screen raises OnBecameEnable a second time.
        Assert.Equal(2, enabled);

        this.ui.ActivateWishButton(true);
        Host.Frame();
        Assert.True(this.ui.button_Wish.activeSelf);

        GameObject highlighter = Make<Highlighter>("Highlighter").gameObject;
        Collider2D collider = this.info.transform.GetChild(0).GetComponent<Collider2D>();
        // The collider lives on the button's sprite child, and entering and leaving the trigger
        // sets and clears the button's Highlighted flag.
        highlighter.SendMessage("OnTriggerEnter2D", collider);
        Assert.True(Is(this.info, "Highlighted"));
        highlighter.SendMessage("OnTriggerExit2D", collider);
        Assert.False(Is(this.info, "Highlighted"));
    }

    [Fact]
    public void SwipesSpinTheRingEitherWayAndTapsHoldClickUnderOneFinger()
    {
        TouchController spinner = Make<TouchController>("Spinner");
        Input.touches = new[] { Finger(TouchPhase.Began, 500f, 400f) };
        Host.Frame();
        // A 60-pixel swipe at height 400 turns the spinner between 7 and 7.5 degrees in that
        // frame.
        Input.touches = new[] { Finger(TouchPhase.Moved, 560f, 400f) };
        Host.Frame();
        Input.touches = new Touch[0];
        float turned = spinner.transform.localEulerAngles.z;
        Host.Frame();
        float slower = spinner.transform.localEulerAngles.z - turned;
        Assert.InRange(turned, 7f, 7.5f);
        // With no finger down, it keeps turning next frame by no more than the first turn, so it
        // slows.
        Assert.InRange(slower, 7f, turned);

        // In the upper half the same swipe turns the other way.
        Host.Run(20f);
        spinner.transform.localRotation = Quaternion.identity;
        Input.touches = new[] { Finger(TouchPhase.Began, 500f, 1500f) };
        Host.Frame();
        Input.touches = new[] { Finger(TouchPhase.Moved, 560f, 1500f) };
        Host.Frame();
        // At height 1500 the same swipe lands between 352 and 354 degrees, a turn of about 7 the
        // other way.
        Assert.InRange(spinner.transform.localEulerAngles.z, 352f, 354f);

        EventSystem events = Make<EventSystem>("EventSystem");
        TapInterface tap = Make<TapInterface>("Tap");
        tap.animator = tap.gameObject.AddComponent<Animator>();
        tap.eventSystem = events;
        Phoneshake shake = Make<Phoneshake>("Phoneshake");
        Animator shakeAnimator = shake.gameObject.AddComponent<Animator>();
        shake.eventSystem = events;
        // A single stationary finger sets Click only on the Animator of whichever object the event
        // system has selected.
        events.SetSelectedGameObject(tap.gameObject);
        Input.touches = new[] { Finger(TouchPhase.Stationary, 500f) };
        Host.Frame();
        Assert.True(tap.animator.GetBool("Click"));
        Assert.False(shakeAnimator.GetBool("Click"));
        events.SetSelectedGameObject(shake.gameObject);
        Host.Frame();
        Assert.True(shakeAnimator.GetBool("Click"));
        Input.touches = new[] { Finger(TouchPhase.Stationary, 500f), Finger(TouchPhase.Stationary, 600f) };
        Host.Frame();
        // Two fingers down clear Click on both.
        Assert.False(tap.animator.GetBool("Click") || shakeAnimator.GetBool("Click"));
    }

    [Fact]
    public void AnAnimationEventRaisesOnEvent()
    {
        AnimationHelpers helper = Make<AnimationHelpers>("Animation");
        int raised = 0;
        helper.OnEvent.AddListener(() => raised++);
        // The animation event is called directly, and each call raises OnEvent once.
        helper.MyEvent();
        Assert.Equal(1, raised);
    }
}

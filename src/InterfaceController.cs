/*
 * Keeps the main HUD in step with AppController's static flags each frame. It turns two-finger
 * pinches into static PinchUp and PinchDown events and switches between the main and orb interface
 * modes. A pinch-up in orb mode returns to the main interface, which fires OnCheckQuest when the
 * quest button flag is off. BuildQuest schedules QuestBuilder one second later; QuestBuilder
 * rebuilds the quest button's levels from databaseUserQuest.currentQuests, creating one node and
 * one Button per usable step and pointing each Button at the shared quest screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class InterfaceController : MonoBehaviour
{
    // Firebase
    public DatabaseUserQuest databaseUserQuest;

    [Header("UI Elements")]
    public GameObject panelPhoneshakeIcon;
    public GameObject panelPhoneshakeButton;
    public GameObject newItem;
    public GameObject distanceText;

    [Header("Phoneshake")]
    public Image img1;
    public Image img2;
    public TMP_Text phoneshakeText;

    [Header("Quest")]
    public GameObject questScreen;
    /// <summary>
    /// Prefabs cloned by QuestBuilder. A level needs a node container at child 0 and a button
    /// container at child 1.
    /// </summary>
    public GameObject _level;
    public GameObject _node;
    public GameObject _button;

    [Header("Buttons")]
    public GameObject button_authenticate;
    public GameObject button_authenticateByEmail;
    public GameObject button_authenticateByPhone;
    public GameObject button_Continue;
    public GameObject button_Game;
    public GameObject button_Items;
    public GameObject button_newGame;
    public GameObject button_privacyPolicy;
    public GameObject button_Quest;
    public GameObject button_Settings;
    public GameObject button_Wish;

    // Events
    public UnityEvent OnToMainInterface;
    public UnityEvent OnToOrbInterface;
    public UnityEvent OnCheckQuest;

    // Switching between Main and Orb interface
    public bool isOrbInterface = false;

    // Pinch
    private float startDistance = 0;
    /// <summary>
    /// startDistance is taken when the second finger lands and does not change during the move, so
    /// every Moved frame is measured against that first spread.
    /// </summary>
    private float newDistance = 0;
    private Vector2 finger1Position;
    private Vector2 finger2Position;
    /// <summary>
    /// The threshold is in screen pixels, so any growth larger than a quarter pixel counts as a
    /// pinch-up, and any shrink larger than that as a pinch-down.
    /// </summary>
    private float pinchThreshold = 0.25f;

    // Pinch action subscription
    public delegate void PinchUp();
    /// <summary>
    /// These events are static, so every subscriber hears pinches from any running
    /// InterfaceController. PinchController skips firing when nobody listens.
    /// </summary>
    public static event PinchUp OnPinchUp;
    public delegate void PinchDown();
    public static event PinchDown OnPinchDown;

    // Subscription
    private void OnEnable()
    {
        
    }

    // Unsubscription
    private void OnDisable()
    {
        
    }

    // Event functions
    public void MainInterface()
    {
        this.isOrbInterface = false;
        Debug.Log("MainInterface");

        OnToMainInterface.Invoke();

        // OnCheckQuest fires only while the static quest-button flag is off.
        if (!AppController.button_Quest)
        {
            OnCheckQuest.Invoke();
        }
    }

    public void OrbInterface()
    {
        this.isOrbInterface = true;
        Debug.Log("OrbInterface");

        OnToOrbInterface.Invoke();
    }

    // UpdateMethod
    void Update()
    {
        // Active states are copied from AppController every frame, so a static flag set elsewhere
        // takes effect on the next Update.
        this.button_Items.SetActive(AppController.button_Items);
        this.button_Quest.SetActive(AppController.button_Quest);
        this.button_Settings.SetActive(AppController.button_Settings);
        this.distanceText.SetActive(AppController.distanceText);
        this.button_Wish.SetActive(AppController.button_Wish);
        this.panelPhoneshakeIcon.SetActive(AppController.isPhoneshakeIconAvailable);
        this.newItem.SetActive(AppController.isNewItemAvailable);

        // Both phoneshake images are fully opaque when the button is available and at half alpha
        // otherwise.
        if (AppController.isPhoneshakeButtonAvailable)
        {
            this.img1.color = new Color(1f, 1f, 1f, 1f);
            this.img2.color = new Color(1f, 1f, 1f, 1f);
        }

        else
        {
            this.img1.color = new Color(1f, 1f, 1f, 0.5f);
            this.img2.color = new Color(1f, 1f, 1f, 0.5f);
        }

        this.phoneshakeText.text = AppController.phoneshakeText;
        this.PinchController();
    }

    // Method to call from other classes
    public void BuildQuest ()
    {
        // Invoke calls QuestBuilder by name after one second. Calling BuildQuest twice within that
        // second schedules two rebuilds.
        Invoke("QuestBuilder", 1f);
    }

    public void ActivateWishButton(bool b)
    {
        // Only the static flag is set here; Update shows or hides the wish button on the next
        // frame.
        AppController.button_Wish = b;
    }

    // Pinch controller
    private void PinchController()
    {
        // Pinch action
        if (Input.touchCount == 2)
        {
            Touch finger1 = Input.GetTouch(0);
            Touch finger2 = Input.GetTouch(1);
            // Only the second finger's phase is checked, so the start distance is measured when
            // the second finger lands, not the first.
            switch (finger2.phase)
            {
                case TouchPhase.Began:

                    this.finger1Position = finger1.position;
                    this.finger2Position = finger2.position;
                    this.startDistance = Vector2.Distance(finger1.position, finger2.position);
                    break;

                case TouchPhase.Moved:
                    this.newDistance = Vector2.Distance(finger1.position, finger2.position);

                    // A change within a quarter pixel either way fires neither PinchUp nor
                    // PinchDown.
                    if (this.newDistance - this.startDistance > this.pinchThreshold)
                    {
                        // Because startDistance stays fixed, PinchUp fires on every Moved frame
                        // while the spread stays past the threshold. For example, a start of 200
                        // px and a current spread of 210 px fires it in each such frame.
                        // MainInterface is reached only inside this listener check.
                        if (OnPinchUp != null)
                        {
                            OnPinchUp();

                            if (this.isOrbInterface)
                            {
                                this.MainInterface();
                            }
                        }
                    }

                    if (this.newDistance - this.startDistance < -this.pinchThreshold)
                    {
                        if (OnPinchDown != null)
                        {
                            OnPinchDown();
                        }
                    }

                    break;

                case TouchPhase.Ended:
                    // When the second finger ends, both distances reset to 0.
                    this.startDistance = 0;
                    this.newDistance = 0;
                    break;

                default:
                    break;
            }
        }
    }

    // Quest builder
    private void QuestBuilder ()
    {
        List<CurrentQuest> currentQuests = this.databaseUserQuest.currentQuests;

        // Every old level is destroyed. Destroy takes effect at the end of the frame, so the new
        // levels are added beside the old ones for now.
        foreach (Transform oldLevel in this.button_Quest.transform.GetChild(1))
        {
            Destroy(oldLevel.gameObject);
        }

        // Each quest gets its own level, with its steps counted from 0.
        foreach (CurrentQuest item in currentQuests)
        {
            // stepNumber counts only steps that pass the name and text check, so item.step indexes
            // usable steps. With steps A, an empty step, then B, and item.step 1, B becomes the
            // available button.
            int stepNumber = 0;
            GameObject quest = this.button_Quest;

            GameObject level = Instantiate(this._level);
            // Each level is parented under the quest button's child 1, then reset to unit scale
            // and zero local position.
            level.transform.SetParent(quest.transform.GetChild(1));
            level.transform.localScale = new Vector3(1f, 1f, 1f);
            level.transform.localPosition = new Vector3(0f, 0f, 0f);

            if (item.steps != null && item.steps.Count > 0)
            {
                foreach (CurrentQuestStep step in item.steps)
                {
                    if (step.name.Length > 0 && step.text.Length > 0)
                    {
                        GameObject node = Instantiate(this._node);
                        // Nodes go under the level's child 0 and buttons under child 1 in the same
                        // order, so the nth node pairs with the nth button.
                        node.transform.SetParent(level.transform.GetChild(0));
                        node.transform.localScale = new Vector3(1f, 1f, 1f);
                        node.transform.localPosition = new Vector3(0f, 0f, 0f);

                        GameObject button = Instantiate(this._button);
                        button.transform.SetParent(level.transform.GetChild(1));
                        button.transform.localScale = new Vector3(1f, 1f, 1f);
                        button.transform.GetChild(0).GetChild(0).GetComponent<TMP_Text>().text = step.name;

                        Button buttonComponent = button.GetComponent<Button>();
                        buttonComponent.targetScreen = this.questScreen;
                        buttonComponent.targetScreenTitle = step.name;
                        buttonComponent.targetScreenText = step.text;
                        // Every new button starts hidden.
                        button.GetComponent<Animator>().SetBool("Hide", true);

                        // The current step is available. Earlier steps stay active but
                        // unavailable, and later steps are deactivated.
                        if (stepNumber == item.step)
                        {
                            buttonComponent.isAvailable = true;
                        }

                        else
                        {
                            if (stepNumber > item.step)
                            {
                                button.SetActive(false);
                            }

                            buttonComponent.isAvailable = false;
                        }

                        stepNumber++;
                    }
                }
            }
        }
    }
}

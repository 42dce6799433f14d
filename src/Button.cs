/*
 * Drives one circular menu button through its animator flags Outher, Hide and Middle. Each frame
 * it eases its sprite colour toward a state colour from AppController, steers its TargetJoint2D to
 * targetTransform or to the origin, and, when nested, copies state from the parent button's
 * animator. Pinch events from InterfaceController and mouse clicks both lead to OnMouseUpAsButton,
 * which opens the target screen, collapses the current ring or expands it, and then fires OnClick.
 * Buttons share state through the animator booleans and AppController's static colours, so flags
 * written here are read back by sibling and child buttons.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class Button : MonoBehaviour
{
    // Animation Connected Fields
    [HideInInspector]
    public Transform targetTransform;

    // Screen Target
    public GameObject targetScreen;
    /// <summary>
    /// When true, the button uses the active colour and its screen hides the overlay at child 2.
    /// When false, the button uses the unlocked colour and the overlay is shown.
    /// </summary>
    public bool isAvailable = false;
    /// <summary>
    /// Overrides either colour with the info colour, both on the button and on its screen.
    /// </summary>
    public bool isInfo = false;
    public string targetScreenTitle;
    public string targetScreenText;
    public string actionScreenName;

    // Component Allocation
    private Animator animator;
    private TargetJoint2D joint2D;
    private CircleCollider2D circleCollider;
    private GameObject goSprite;
    private GameObject goText;
    private GameObject goChildren;
    private GameObject parentGameObject;
    private Animator parentAnimator;
    private SpriteRenderer spriteRenderer;
    private Color imageTargetColour;
    private Color imageColour;

    // Component Allocation
    private AppController appController;

    // UnityEvent
    public UnityEvent OnClick;

    // Subscription
    private void OnEnable()
    {
        InterfaceController.OnPinchUp += PinchUp;
        InterfaceController.OnPinchDown += PinchDown;
    }

    // Unsubscription
    private void OnDisable()
    {
        InterfaceController.OnPinchUp -= PinchUp;
        InterfaceController.OnPinchDown -= PinchDown;
    }

    // Inititalisation
    void Start()
    {
        // Allokoi komponentit
        this.animator = this.GetComponent<Animator>();
        this.joint2D = this.GetComponent<TargetJoint2D>();
        this.circleCollider = this.transform.GetChild(0).GetComponent<CircleCollider2D>();
        this.appController = FindObjectOfType<AppController>();
        // Child 0 is the sprite that holds the collider, with the label as its first child. Child
        // 1 holds the nested buttons.
        this.goSprite = this.transform.GetChild(0).gameObject;
        this.goText = this.transform.GetChild(0).GetChild(0).gameObject;
        this.goChildren = this.transform.GetChild(1).gameObject;
        this.spriteRenderer = this.goSprite.GetComponent<SpriteRenderer>();

        // Jos parent on children, hae parent parent
        if (string.Compare(this.transform.parent.parent.parent.name, "Children") == 0)
        {
            // A nested button sits under the Children object of its parent button, so the parent
            // button is four levels up. Top-level buttons leave parentGameObject and
            // parentAnimator null. This assumes the button is at least three levels deep.
            this.parentGameObject = this.transform.parent.parent.parent.parent.gameObject;
            this.parentAnimator = parentGameObject.GetComponent<Animator>();
        }
    }

    // Update
    void Update()
    {
        // Later checks win, so an info button takes the info colour whenever that colour is set. A
        // fully transparent black colour from AppController is treated as not set and keeps the
        // previous target.
        if (this.isAvailable && AppController.colour_active != new Color(0f, 0f, 0f, 0f))
        {
            this.imageTargetColour = AppController.colour_active;
        }

        if (!this.isAvailable && AppController.colour_unlocked != new Color(0f, 0f, 0f, 0f))
        {
            this.imageTargetColour = AppController.colour_unlocked;
        }

        if (this.isInfo && AppController.colour_info != new Color(0f, 0f, 0f, 0f))
        {
            this.imageTargetColour = AppController.colour_info;
        }

        // PingPong makes the blend factor rise from 0 to 1 and fall back every two seconds. At
        // Time.time 0.5 or 1.5 the colour moves half the remaining way to the target in that
        // frame; at 0 or 2 it does not move.
        this.imageColour = Color.Lerp(this.imageColour, this.imageTargetColour, Mathf.PingPong(Time.time, 1.0f));
        this.spriteRenderer.color = this.imageColour;

        // Target transform sidonta nappuloihin. Eli leijuu rata siihen
        if (this.targetTransform)
        {
            // While the button is not Outher, the joint pulls it to the world origin. Otherwise it
            // follows targetTransform in x and y.
            if (!animator.GetBool("Outher"))
            {
                this.joint2D.target = new Vector2(0f, 0f);
            }

            else
            {
                this.joint2D.target = new Vector2(this.targetTransform.position.x, this.targetTransform.position.y);
            }
        }

        // Freezaa sisemmät nappulat paikalleen kun ulko-ympyrä on auki
        if (this.parentGameObject && this.parentAnimator)
        {
            // Three rules sync this button to its parent. If the parent is neither Outher nor
            // hidden, this one is forced Outher and visible. If the parent is hidden, this one
            // leaves Outher. If the parent is Outher, this one is hidden. The first and last rule
            // can never apply in the same frame.
            if (!this.parentAnimator.GetBool("Outher") && !this.parentAnimator.GetBool("Hide"))
            {
                this.animator.SetBool("Outher", true);
                this.animator.SetBool("Hide", false);
            }

            if (this.animator.GetBool("Outher") && this.parentAnimator.GetBool("Hide"))
            {
                this.animator.SetBool("Outher", false);
            }

            if (this.parentAnimator.GetBool("Outher"))
            {
                this.animator.SetBool("Hide", true);
            }
        }
    }

    // Event functions
    private void PinchDown()
    {
        // Kun objekti on disabloitu, .name toimii vain kun sen gameObject on active
        if (string.Compare(this.name, "Button-Quest") == 0)
        {
            // && binds tighter than ||, so this reads as (Outher and not hidden) or (Middle and
            // not hidden). Only the object named Button-Quest reacts.
            if (this.animator.GetBool("Outher") && !this.animator.GetBool("Hide") || this.animator.GetBool("Middle") && !this.animator.GetBool("Hide"))
            {
                InterfaceController interfaceController = FindObjectOfType<InterfaceController>();
                interfaceController.OrbInterface();
            }
        }
    }

    private void PinchUp()
    {
        // Every subscribed button receives the same pinch, but it counts as a click only on
        // buttons that are neither Outher nor hidden.
        if (!this.animator.GetBool("Outher") && !this.animator.GetBool("Hide"))
        {
            this.OnMouseUpAsButton();
        }
    }

    // MouseClick function
    public void OnMouseUpAsButton()
    {
        // There are three outcomes. Outher with a target screen opens that screen. Outher without
        // one collapses the ring and calls InterfaceUp. Not Outher expands this ring and calls
        // InterfaceDown.
        if(this.animator.GetBool("Outher"))
        {
            // Jos target screen on ilmoitettu
            if (this.targetScreen)
            {
                // Lataa tiedot target screeniin
                this.targetScreen.transform.GetChild(0).GetChild(0).GetComponent<TMP_Text>().text = this.targetScreenTitle;
                this.targetScreen.transform.GetChild(0).GetChild(1).GetComponent<TMP_Text>().text = this.targetScreenText;

                // Anna käytön
                this.targetScreen.gameObject.SetActive(true);

                // Available non-info screens get the active colour with the overlay hidden. Every
                // other case shows the overlay and gets the unlocked colour, which the info check
                // below then replaces.
                if (this.isAvailable && !this.isInfo)
                {
                    this.targetScreen.GetComponent<Image>().color = AppController.colour_active;
                    this.targetScreen.transform.GetChild(2).gameObject.SetActive(false);
                }

                else
                {
                    this.targetScreen.GetComponent<Image>().color = AppController.colour_unlocked;
                    this.targetScreen.transform.GetChild(2).gameObject.SetActive(true);
                }

                if (this.isInfo)
                {
                    this.targetScreen.GetComponent<Image>().color = AppController.colour_info;
                }

                // Siirrä 3d screen kameran eteen ja napauta Pinch
                this.targetScreen.transform.parent.GetComponent<PanelScreens>().On();

                // Piilota loput interface valikon napit
                this.appController.SetButtonInterfaceEnable(false);
                // parentAnimator is null for top-level buttons.
                if (this.parentAnimator)
                {
                    this.parentAnimator.SetBool("Hide", false);
                    this.parentAnimator.SetBool("Outher", true);
                }
            }

            // Jälkimmäinen taso
            else
            {
                // The parent is hidden, then every sibling is hidden. The loop also visits this
                // button, so the two lines after it must come last to restore this button to a
                // visible, non-Outher state.
                if (this.parentAnimator)
                {
                    this.parentAnimator.SetBool("Hide", true);
                    this.parentAnimator.SetBool("Outher", false);
                }

                foreach (Transform child in this.transform.parent)
                {
                    Animator childAnimator = child.GetComponent<Animator>();
                    childAnimator.SetBool("Hide", true);
                }

                this.animator.SetBool("Outher", false);
                this.animator.SetBool("Hide", false);
                this.appController.InterfaceUp();
            }
        }

        // Toinen taso
        else
        {
            // The parent stays visible but leaves Outher, and every sibling, this one included, is
            // shown in the Outher state.
            if (this.parentAnimator)
            {
                this.parentAnimator.SetBool("Hide", false);
                this.parentAnimator.SetBool("Outher", false);
            }

            foreach (Transform child in this.transform.parent)
            {
                Animator childAnimator = child.GetComponent<Animator>();
                childAnimator.SetBool("Hide", false);
                childAnimator.SetBool("Outher", true);
            }

            this.animator.SetBool("Outher", true);
            this.appController.InterfaceDown();
        }

        // Fires after whichever branch ran, so listeners already see the updated animator flags.
        OnClick.Invoke();
    }
}

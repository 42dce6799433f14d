/*
 * Controls a panel of popup screens. On and Off drive the animator's ON flag and switch the button
 * menu off or on through AppController. ChekForUpdates opens the wish or quest screen when
 * AppController flags it and supplies a title and text. isOn keeps the masking panel visible until
 * Off clears it.
 */
using UnityEngine;
using TMPro;

public class PanelScreens : MonoBehaviour
{
    public GameObject maskingPanel;
    public bool isOn;

    // Screens to active by signal
    public GameObject screen_Wish;
    public GameObject screen_Quest;

    // Component Allocation
    private Animator animator;
    private AppController appController;

    // Inititalisation
    void Start()
    {
        this.animator = this.GetComponent<Animator>();
        this.appController = FindObjectOfType<AppController>();
    }

    // Update
    void Update()
    {
        // The mask follows isOn, which ChekForUpdates sets and Off() clears.
        this.maskingPanel.SetActive(this.isOn);
    }

    // Event functions
    public void On()
    {
        Debug.Log("ON");
        this.animator.SetBool("ON", true);
        this.appController.SetButtonInterfaceEnable(false);
    }

    public void Off()
    {
        Debug.Log("OFF");
        this.animator.SetBool("ON", false);
        this.appController.SetButtonInterfaceEnable(true);
        this.isOn = false;
    }

    public void ChekForUpdates ()
    {
        // Each check needs the screen to be inactive and a non-empty title and text. Both screens
        // can open in the same call, and they then show the same title and text.
        if (!this.screen_Wish.activeInHierarchy && AppController.screen_Wish && AppController.activeScreenTitle.Length > 0 && AppController.activeScreenText.Length > 0)
        {
            this.screen_Wish.transform.GetChild(0).GetChild(0).GetComponent<TMP_Text>().text = AppController.activeScreenTitle;
            this.screen_Wish.transform.GetChild(0).GetChild(1).GetComponent<TMP_Text>().text = AppController.activeScreenText;
            this.animator.SetTrigger("ON");
            this.screen_Wish.SetActive(true);
            this.isOn = true;
        }

        if (!this.screen_Quest.activeInHierarchy && AppController.screen_Quest && AppController.activeScreenTitle.Length > 0 && AppController.activeScreenText.Length > 0)
        {
            this.animator.SetTrigger("ON");
            this.screen_Quest.SetActive(true);
            // Only the quest flag is cleared here. The quest screen therefore opens once per flag
            // set, while the wish screen reopens whenever it is inactive and its flag is still on.
            AppController.screen_Quest = false;
            this.screen_Quest.transform.GetChild(0).GetChild(0).GetComponent<TMP_Text>().text = AppController.activeScreenTitle;
            this.screen_Quest.transform.GetChild(0).GetChild(1).GetComponent<TMP_Text>().text = AppController.activeScreenText;
            this.isOn = true;
        }
    }
}

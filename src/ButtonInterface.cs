/*
 * Shows or hides the button menu by setting its animator's ON flag from AppController's static
 * enable event. It also declares serializable classes for an editable tree of orb menu buttons.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonInterface : MonoBehaviour
{
    // Component Allocation
    private Animator animator;

    [System.Serializable]
    public class OrbInterface
    {
        // Menu buttons
        public List<OrbInterfaceButton> interfaceButtons;
    }

    [System.Serializable]
    public class OrbInterfaceButton
    {
        // Menu buttons
        public string name;
        public string actionScreen;
        [HideInInspector]
        public GameObject button; // Hidden as GO only in editor. Used to Animate.
        public bool isEnabled;
        public bool isInfo;
        /// <summary>
        /// Each button can hold its own child list, so the tree can nest to any depth.
        /// </summary>
        public List<OrbInterfaceButton> children;
    }

    // Inititalisation
    void Start()
    {
        this.animator = this.GetComponent<Animator>();
    }

    // Update
    void Update()
    {
        
    }

    // Subscription
    private void OnEnable()
    {
        AppController.OnButtonInterfaceEnable += ButtonInterfaceEnable;
    }

    // Unsubscription
    private void OnDisable()
    {
        AppController.OnButtonInterfaceEnable -= ButtonInterfaceEnable;
    }

    // Event functions
    public void ButtonInterfaceEnable(bool b)
    {
        // The ON flag ends up equal to b in both branches.
        if(b)
        {
            this.animator.SetBool("ON", true);
        }

        else
        {
            this.animator.SetBool("ON", false);
        }
    }
}

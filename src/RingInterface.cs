/*
 * Animates the ring around the menu. Once a second it writes the number of active children under
 * buttons to the ActiveButtons integer. It answers AppController's static level-up and level-down
 * events by firing the UP or DOWN trigger and then the matching UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class RingInterface : MonoBehaviour
{
    // Components
    public Transform buttons;
    private Animator animator;

    // Events
    public UnityEvent OnInterfaceUp;
    public UnityEvent OnInterfaceDown;

    // Subscription
    private void OnEnable()
    {
        AppController.OnInterfaceLevelUp += InterfaceLevelUp;
        AppController.OnInterfaceLevelDown += InterfaceLevelDown;
    }

    // Unsubscription
    private void OnDisable()
    {
        AppController.OnInterfaceLevelUp -= InterfaceLevelUp;
        AppController.OnInterfaceLevelDown -= InterfaceLevelDown;
    }

    // Inititalisation
    void Start()
    {
        // Allokoi komponentit
        this.animator = this.GetComponent<Animator>();
        // The first count runs after one second, so ActiveButtons keeps its animator default until
        // then.
        InvokeRepeating("SlowUpdate", 1f, 1f);
    }

    // SlowUpdate
    private void SlowUpdate()
    {
        int buttonsActive = 0;

        foreach (Transform child in this.buttons)
        {
            // activeInHierarchy counts a child only if it and all of its parents are active.
            if (child.gameObject.activeInHierarchy)
            {
                buttonsActive++;
            }
        }

        // Muodosta renkaan obitaalit
        this.animator.SetInteger("ActiveButtons", buttonsActive);
    }


    // Event functions
    public void InterfaceEnable (bool b)
    {
        if(b)
        {
            this.animator.SetBool("ON", true);
        }

        else
        {
            this.animator.SetBool("ON", false);
        }
    }

    private void InterfaceLevelUp()
    {
        this.animator.SetTrigger("UP");
        OnInterfaceUp.Invoke();
    }

    private void InterfaceLevelDown()
    {
        this.animator.SetTrigger("DOWN");
        OnInterfaceDown.Invoke();
    }
}

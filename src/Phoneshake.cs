/*
 * Animates a phoneshake button. Click is set while exactly one finger is down and the
 * EventSystem's selected object has this object's name, and it is cleared whenever the touch count
 * is not one. Ready mirrors AppController's availability flag every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Phoneshake : MonoBehaviour
{
    public int touchCount = 0;
    public EventSystem eventSystem;
    public string uiItemName = string.Empty;
    private Animator animator;

    // Inititalisation
    void Start()
    {
        this.animator = this.GetComponent<Animator>();
    }

    // Update
    void Update()
    {
        this.touchCount = Input.touchCount;

        // Matching is by name, so any selected object with the same name also sets Click.
        if (eventSystem.currentSelectedGameObject && this.touchCount == 1)
        {
            this.uiItemName = eventSystem.currentSelectedGameObject.name;

            // UI elementti on tämä gameObject
            if (string.Compare(this.uiItemName, this.name) == 0)
            {
                this.animator.SetBool("Click", true);
            }
        }

        if (this.touchCount != 1)
        {
            this.animator.SetBool("Click", false);
        }

        this.animator.SetBool("Ready", AppController.isPhoneshakeButtonAvailable);
    }

    // Testing
    private void OnMouseDown()
    {
        Debug.Log("OnMouseDown");
    }
}

/*
 * Sets the animator's Click flag while exactly one finger is down and the EventSystem's selected
 * object shares this object's name. It clears the flag for any other touch count, including zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TapInterface : MonoBehaviour
{
    public Animator animator;
    public int touchCount = 0;
    public EventSystem eventSystem;
    public string uiItemName;

    // Update
    void Update()
    {
        this.touchCount = Input.touchCount;

        if (this.touchCount == 1)
        {
            // The selected object's name must be non-empty before it is compared.
            if (eventSystem.currentSelectedGameObject && this.touchCount == 1 && eventSystem.currentSelectedGameObject.name.Length > 0)
            {
                this.uiItemName = eventSystem.currentSelectedGameObject.name;

                // UI elementti on tämä gameObject
                if (string.Compare(this.uiItemName, this.name) == 0)
                {
                    this.animator.SetBool("Click", true);
                }
            }
        }

        else
        {
            this.animator.SetBool("Click", false);
        }
    }
}

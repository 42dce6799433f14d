/*
 * Fires its event each time the object is enabled, and deactivates the object one second after Off
 * is called.
 */
using UnityEngine;
using UnityEngine.Events;

public class ScreenController : MonoBehaviour
{
    // Events
    public UnityEvent OnBecameEnable;

    // Event functions
    private void OnEnable()
    {
        this.OnBecameEnable.Invoke();
    }

    public void Off()
    {
        this.Invoke("SetOff", 1f);
    }

    private void SetOff()
    {
        this.gameObject.SetActive(false);
    }
}

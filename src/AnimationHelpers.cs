/*
 * Forwards an animation event to an inspector-configured Unity event.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationHelpers : MonoBehaviour
{
    public UnityEvent OnEvent;

    public void MyEvent()
    {        
        // Animation event entry point that fires every listener bound to OnEvent.
        OnEvent.Invoke ();        
    }
}

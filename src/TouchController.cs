/*
 * Spins this object around its z axis from horizontal drags of the first touch, and the spin eases
 * out after release.
 */
using UnityEngine;

public class TouchController : MonoBehaviour
{
    private float swipeX = 0f;
    private Vector2 direction;
    private Vector2 startPos;

    // Inititalisation
    void Start()
    {
        
    }

    // Update
    void Update()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    this.startPos = touch.position;
                    break;

                case TouchPhase.Moved:
                    // startPos moves to the current position on every Moved frame, so direction is
                    // the drag since the last frame. In the top half of the screen it is reversed.
                    this.direction = touch.position - this.startPos;

                    if (touch.position.y > Screen.height/2)
                    {
                        this.direction = -this.direction;
                    }

                    // A 40 px drag in a 1/60 s frame gives 40 × 1/60 × 7.5 = 5 degrees.
                    this.swipeX = this.direction.x * Time.deltaTime * 7.5f;
                    this.startPos = touch.position;
                    break;

                case TouchPhase.Ended:
                    this.direction = new Vector2(0f, 0f);
                    break;
            }
        }

        // Each frame swipeX shrinks by the fraction Time.deltaTime, keeps decaying after the
        // finger lifts, and is capped at 20 degrees either way.
        this.swipeX = Mathf.Lerp(this.swipeX, 0f, Time.deltaTime);
        this.swipeX = Mathf.Clamp(this.swipeX, -20f, 20f);

        transform.Rotate(new Vector3(0f, 0f, this.swipeX));
    }
}

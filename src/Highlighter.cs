using UnityEngine;

/// <summary>
/// Sets the Animator "Highlighted" flag on a Button parent while its collider overlaps this
/// trigger.
/// </summary>
public class Highlighter : MonoBehaviour {

	void Start () {
		
	}
    /// <summary>
    /// Mark the button as highlighted when specific is near.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
        // The other collider must have a parent, and a Button parent must also carry an Animator,
        // or these lines throw.
        if (collision.transform.parent.GetComponent<Button>())
        {
            collision.transform.parent.GetComponent<Animator>().SetBool("Highlighted", true);
        }
    }

    /// <summary>
    /// Unmark the button as highlighted when specific is far away.
    /// </summary>
    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.transform.parent.GetComponent<Button>())
        {
            collision.transform.parent.GetComponent<Animator>().SetBool("Highlighted", false);
        }
    }

    void Update () {
		
	}
}

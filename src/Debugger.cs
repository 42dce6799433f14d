using UnityEngine;
using UnityEngine.UI;

public class Debugger : MonoBehaviour
{
    public Text userID;

	// Use this for initialization
	void Start ()
    {

    }

    // Update is called once per frame
    void Update ()
    {
        // Copies the shared user ID into the label every frame.
        userID.text = AppController.userID;
    }
}

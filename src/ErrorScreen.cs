/*
 * Copies AppController's static error code and message into two text fields every frame, so a
 * change shows up on the next frame.
 */
using UnityEngine;
using TMPro;

public class ErrorScreen : MonoBehaviour
{
    // Teksti
    TMP_Text errorCodeText;
    TMP_Text errorMessageText;

    // Inititalisation
    void Start()
    {
        this.errorCodeText = this.transform.GetChild(0).GetChild(0).GetComponent<TMP_Text>();
        this.errorMessageText = this.transform.GetChild(0).GetChild(1).GetComponent<TMP_Text>();
    }

    // Update
    void Update()
    {
        this.errorCodeText.text = AppController.errorCode;
        this.errorMessageText.text = AppController.errorMessage;
    }
}

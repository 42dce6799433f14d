/*
 * Colours a panel from a gradient and prints the temperature, in the editor as well as in play.
 * Outside demo mode the value is AppController.temperature divided by 100. A value of 0.42 samples
 * the gradient at 0.42 and prints 42.
 */
using UnityEngine;
using TMPro;

[ExecuteInEditMode]
public class TemperatureIndicator : MonoBehaviour
{
    // Demo mode
    public bool demoMode = false;
    public SpriteRenderer colourPanel;

    // Teksti
    public TMP_Text temperatureText;
    public Gradient temperatureColours;
    [Range(0f, 1f)]
    public float currentTemperature = 0f;

    // Inititalisation
    void Start()
    {
        
    }

    // Update
    void Update()
    {
        if (!this.demoMode)
        {
            this.currentTemperature = AppController.temperature/100;
        }

        this.colourPanel.color = this.temperatureColours.Evaluate(this.currentTemperature);
        this.temperatureText.text = Mathf.RoundToInt(this.currentTemperature * 100) + "<sup>O</sup>";
    }
}

/*
 * Shows AppController.orValue as text, using the string's length as its magnitude and shortening
 * longer values to three significant characters plus a metric suffix. It recomputes every frame
 * and fires OnScoreUp whenever the string differs from the previous non-empty one.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class OrIndicator : MonoBehaviour
{
    // Teksti
    private TMP_Text orValueText;
    private Animator animator;

    // Pisteet
    private string currentOrValue;
    /// <summary>
    /// Keeps its last value between calls. Only indices 11 to 16 are ever assigned, and only for
    /// strings longer than three characters.
    /// </summary>
    public int metricPrefixIndex = 0;
    /// <summary>
    /// Powers of ten, paired by index with the suffix table. Index 8 is the unit and has a blank
    /// suffix.
    /// </summary>
    private int[] metricPrefixDatabaseIndex = new int[] { -18, -15, -12, -9, -6, -3, -2, -1, 0, 1, 2, 3, 6, 9, 12, 15, 18, 21 };
    private string[] metricPrefixDatabase = new string[] { "a", "f", "p", "n", "μ", "m", "c", "d", " ", "da", "h", "k", "M", "G", "T", "P", "E", "N" };
    private string previousOrValue = string.Empty;

    // Events
    public UnityEvent OnScoreUp;

    // Inititalisation
    void Start()
    {
        this.orValueText = this.GetComponent<TMP_Text>();
        this.animator = this.GetComponent<Animator>();
    }

    // Update
    void Update()
    {
        this.CalculateScore();
    }

    public void CalculateScore()
    {
        this.currentOrValue = AppController.orValue;
        string calculatedOrValue = this.currentOrValue;
        int orValueL = this.currentOrValue.Length;

        // Strings longer than 20 characters skip formatting, the event and the previous-value
        // update.
        if (orValueL > 20)
        {
            this.orValueText.text = "Too big to show";
        }

        else
        {
            this.orValueText.text = "Or";

            // Values of up to three characters are shown unchanged.
            if (calculatedOrValue.Length > 3)
            {
                calculatedOrValue = calculatedOrValue.Substring(0, 3);

                for (int j = 11; j < 17; j++)
                {
                    // The prefix is chosen so that length minus one falls in [power j, power j+1).
                    // A length of 7 gives 6 ≤ 6 < 9, which is index 12, M.
                    if(orValueL-1 >= this.metricPrefixDatabaseIndex[j] && orValueL-1 < this.metricPrefixDatabaseIndex[j+1])
                    {
                        this.metricPrefixIndex = j;
                    }
                }

                // difference sets where the decimal point goes in the first three characters. 1234
                // gives difference 2 and shows 1.23k; 12345 gives 1 and shows 12.3k; 123456 gives
                // 0 and shows 123k.
                int difference = this.metricPrefixDatabaseIndex[this.metricPrefixIndex + 1] - orValueL;

                if (difference == 0)
                {
                    calculatedOrValue = calculatedOrValue + this.metricPrefixDatabase[this.metricPrefixIndex];
                }

                if (difference == 1)
                {
                    calculatedOrValue = calculatedOrValue.Substring(0, 2) + "." + calculatedOrValue.Substring(2, 1) + this.metricPrefixDatabase[this.metricPrefixIndex];
                }

                if (difference == 2)
                {
                    calculatedOrValue = calculatedOrValue.Substring(0, 1) + "." + calculatedOrValue.Substring(1, 2) + this.metricPrefixDatabase[this.metricPrefixIndex];
                }

                if (difference == 3)
                {
                    calculatedOrValue = "0." + calculatedOrValue + this.metricPrefixDatabase[this.metricPrefixIndex];
                }
            }

            // The event is skipped on the first real value, when the previous value is still empty,
            // so the initial load does not count as a score-up.
            if (string.Compare(this.currentOrValue, this.previousOrValue) != 0 && string.Compare(string.Empty, this.previousOrValue) != 0)
            {
                this.OnScoreUp.Invoke();
            }

            this.orValueText.text = calculatedOrValue;
            this.previousOrValue = this.currentOrValue;
        }
    }
}

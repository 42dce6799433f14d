/*
 * Holds a reference to a UI Text component.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeviceLogUI : MonoBehaviour
{
    public Text textUI;
}

/*
 * Fires OnLoaded on Start if the "Authenticated" PlayerPrefs key exists, otherwise OnNewInstall.
 * SaveAll creates that key.
 */
using UnityEngine;
using UnityEngine.Events;

public class DataStorage : MonoBehaviour
{
    public UnityEvent OnLoaded;
    public UnityEvent OnNewInstall;

    public bool debugReset;

    void Start()
    {
        // Only the key's presence is checked, not its stored value.
        if (PlayerPrefs.HasKey ("Authenticated"))
            OnLoaded.Invoke();
        else
            OnNewInstall.Invoke();
    }

    public static void SaveAll()
    {
        PlayerPrefs.SetString("Authenticated", "true");
        // Save flushes PlayerPrefs to disk immediately, so the flag survives an abrupt quit.
        PlayerPrefs.Save();
    }
}

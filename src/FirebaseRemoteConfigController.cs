/*
 * Loads colour settings from Firebase Remote Config into AppController.
 * InitializeFirebaseRemoteSettings registers in-app defaults and starts a fetch. FetchComplete
 * then activates the fetched values, copies each colour that parses into AppController and sets
 * remoteConfigReady, but only after a successful fetch.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

using Firebase.RemoteConfig;

public class FirebaseRemoteConfigController : MonoBehaviour
{
    /// <summary>
    /// Init RemoteConfigData.
    /// </summary>
    public void InitializeFirebaseRemoteSettings()
    {
        Dictionary<string, object> defaults = new Dictionary<string, object>();
        // Colours are six-digit hex strings without the leading '#', which FetchComplete adds
        // before parsing.
        defaults.Add("colour_unlocked", "7ED321");
        defaults.Add("colour_active", "F9893D");
        defaults.Add("colour_important", "FF0000");
        defaults.Add("colour_info", "B3B3B3");
        defaults.Add("colour_passive", "4FD5D5");

        // These two numeric defaults are registered but not read in this class.
        defaults.Add("motion_submit_duration", 10);
        defaults.Add("auto_location_sent_time", 10);

        FirebaseRemoteConfig.SetDefaults(defaults);
        FetchData();
    }

    /// <summary>
    /// Fetch data.
    /// </summary>
    public void FetchData()
    {
        FetchDataAsync();
    }

    /// <summary>
    /// fetch data .
    /// </summary>
    /// <returns>The async().</returns>
    private Task FetchDataAsync()
    {
        // A zero cache expiration asks the service for fresh values on every call, subject to
        // throttling.
        Task fetchTask = FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
        // Plain ContinueWith, so FetchComplete may run off the Unity main thread.
        return fetchTask.ContinueWith(FetchComplete);
    }

    /// <summary>
    /// Fetch data callback.
    /// </summary>
    /// <param name="fetchTask">Fetch task.</param>
    private void FetchComplete(Task fetchTask)
    {
        if (fetchTask.IsCanceled)
        {
            Debug.Log("Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            Debug.Log("Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
        }

        // The outcome comes from Info.LastFetchStatus rather than from the task state, so this
        // also runs after a canceled or faulted task.
        var info = FirebaseRemoteConfig.Info;
		switch (info.LastFetchStatus) {
		case LastFetchStatus.Success:
			// Fetched values become current only here; until then GetValue returns the defaults or
			// values activated earlier.
			FirebaseRemoteConfig.ActivateFetched();
			Debug.Log (String.Format ("Remote data loaded and ready (last fetch time {0}).", info.FetchTime));

            Color tempColor;
            // A colour is replaced only when its string parses and is not fully transparent;
            // "7ED321" becomes "#7ED321" with alpha 1, while a value that fails to parse keeps the
            // current colour.
            if (ColorUtility.TryParseHtmlString("#" + FirebaseRemoteConfig.GetValue("colour_unlocked").StringValue, out tempColor) && tempColor.a > 0) AppController.colour_unlocked = tempColor;
            if (ColorUtility.TryParseHtmlString("#" + FirebaseRemoteConfig.GetValue("colour_active").StringValue, out tempColor) && tempColor.a > 0) AppController.colour_active = tempColor;
            if (ColorUtility.TryParseHtmlString("#" + FirebaseRemoteConfig.GetValue("colour_important").StringValue, out tempColor) && tempColor.a > 0) AppController.colour_important = tempColor;
            if (ColorUtility.TryParseHtmlString("#" + FirebaseRemoteConfig.GetValue("colour_info").StringValue, out tempColor) && tempColor.a > 0) AppController.colour_info = tempColor;
            if (ColorUtility.TryParseHtmlString("#" + FirebaseRemoteConfig.GetValue("colour_passive").StringValue, out tempColor) && tempColor.a > 0) AppController.colour_passive = tempColor;

            // Set only on success; failed and pending fetches leave it as it was.
            AppController.remoteConfigReady = true;
            break;
		case LastFetchStatus.Failure:
			// Only the Error and Throttled reasons are logged; other reasons pass silently.
			switch (info.LastFetchFailureReason) {
			case FetchFailureReason.Error:
				Debug.Log ("Fetch failed for unknown reason");
				break;
			case FetchFailureReason.Throttled:
				Debug.Log (String.Format (
						"Fetch throttled until {0}", info.ThrottledEndTime));
				break;
			}
			break;
		case LastFetchStatus.Pending:
			Debug.Log ("Latest Fetch call still pending.");
			break;
		}

	}
}

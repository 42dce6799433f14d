/*
 * Holds static state that other components read and write each frame: device location, compass,
 * gyro and auth values, colours, button and screen flags, and text typed by the user. The static
 * events let callers raise interface level changes and button enabling without a reference to
 * their subscribers. The instance methods wrap these events and the field setters, so each takes
 * no argument or one argument. Start fills the system language and the five theme colours. Update
 * rewrites the millisecond timestamp once per frame.
 */
using UnityEngine;
using Firebase;
using Firebase.Database;
using Firebase.Auth;
using TMPro;
using System;
using UnityEngine.UI;

public class AppController : MonoBehaviour
{
    #region Delegates

    // 1. Define a delegate prototype
    public delegate void ButtonInterfaceEnable(bool b);

    // 2. Define a delegate event
    public static event ButtonInterfaceEnable OnButtonInterfaceEnable;
  
    // 1. Define a delegate prototype
    public delegate void InterfaceLevelDown();

    // 2. Define a delegate event
    public static event InterfaceLevelDown OnInterfaceLevelDown;

    // 1. Define a delegate prototype
    public delegate void InterfaceLevelUp();

    // 2. Define a delegate event
    public static event InterfaceLevelUp OnInterfaceLevelUp;
    #endregion

    /// <summary>
    /// Overwritten every frame by DeviceLocationController while the location service reports
    /// Running, and left at zero before that.
    /// </summary>
    public static float currentLatitude;
    public static float currentLongitude;
    public static string deviceID;
    public static float horizontalAccuracy;
    public static double lastLocationTimestamp;
    public static Vector3 deviceAcceleration;
    public static Vector3 gyroGravity;
    public static Vector3 gyroRotationRate;
    public static Vector3 gyroRotationRateUnbiased;
    public static Vector3 gyroAcceleration;

    /// <summary>
    /// Only altitude comes from the location service, while the heading fields and rawVector are
    /// copied each frame by DeviceCompass.
    /// </summary>
    public static float altitude;
    public static float headingAccuracy;
    public static float magneticHeading;
    public static float trueHeading;
    public static Vector3 rawVector;

    public static FirebaseAuth auth;
    /// <summary>
    /// Starts empty rather than null, so string.IsNullOrEmpty checks in DeviceNativeController skip
    /// sending until a real ID is assigned.
    /// </summary>
    public static string userID = string.Empty;
    public static string token = string.Empty;
    public static bool fetchingToken;   
    public static bool remoteConfigReady;

    /// <summary>
    /// Set in Start, so until then every colour is the default (0,0,0,0), which is transparent
    /// black.
    /// </summary>
    public static Color colour_unlocked;
    public static Color colour_active;
    public static Color colour_important;
    public static Color colour_info;        
    public static Color colour_passive;

    public static string email = string.Empty;
    public static string emailPassword = string.Empty;
    public static string phoneCountryCode = string.Empty;
    public static string phoneNumber = string.Empty;
    public static string phoneConfirmationCode = string.Empty;
    public static string orValue = string.Empty;

    public static string playerName = string.Empty;
    public static string wish = string.Empty;

    public static bool firebaseInitialized;
    public static float temperature;
    public static float targetLatitude;
    public static float targetLongitude;
    public static float targetRadius;
    public static float targetDistanceRemote;

    public static string errorCode;
    public static string errorMessage;
    public static string phoneshakeText = string.Empty;

    public static GameObject currentButton;
    public static string activeScreenTitle = string.Empty;
    public static string activeScreenText = string.Empty;

    public static bool button_authenticate;
    public static bool button_authenticateByEmail;
    public static bool button_authenticateByPhone;
    public static bool button_Continue;
    public static bool button_Game;
    public static bool button_Items;
    public static bool button_newGame;
    public static bool button_privacyPolicy;
    public static bool button_Quest;
    public static bool button_Settings;
    public static bool button_Wish;
    public static bool isPhoneshakeIconAvailable;
    public static bool isPhoneshakeButtonAvailable;
    public static bool isNewItemAvailable;
    public static bool distanceText;
    public static bool screen_Wish;
    public static bool screen_Quest;

    public static string deviceUniqueIdentifier;

    /// <summary>
    /// Milliseconds since the Unix epoch as a whole-number string, refreshed in Update.
    /// </summary>
    public static string timestamp;
    public static string systemLanguage;
    
    void Start()
    {
        // Stores the enum name of the device language, for example "English", not an ISO code.
        systemLanguage = Application.systemLanguage.ToString();

        // Each hex string is parsed into its static colour, for example "#FF0000" gives red
        // (1,0,0,1) in colour_important.
        ColorUtility.TryParseHtmlString("#7ED321", out colour_unlocked);
        ColorUtility.TryParseHtmlString("#F9893D", out colour_active);
        ColorUtility.TryParseHtmlString("#FF0000", out colour_important);
        ColorUtility.TryParseHtmlString("#B3B3B3", out colour_info);
        ColorUtility.TryParseHtmlString("#4FD5D5", out colour_passive);
    }

    public void InterfaceUp()
    {
        // The null check skips the call when nothing is subscribed, because invoking an empty
        // event throws NullReferenceException.
        if (OnInterfaceLevelUp != null)
        {
            OnInterfaceLevelUp();
        }
    }
    public void InterfaceDown()
    {
        if (OnInterfaceLevelDown != null)
        {
            OnInterfaceLevelDown();
        }
    }

    /// <summary>
    /// Passes the flag to every subscriber, so one call enables or disables all registered button
    /// groups together.
    /// </summary>
    public void SetButtonInterfaceEnable(bool b)
    {
        if (OnButtonInterfaceEnable != null)
        {
            OnButtonInterfaceEnable(b);
        }
    }

    public void OpenUrl(string url)
    {
        // Hands the string to Application.OpenURL without checking it.
        Application.OpenURL(url);
    }
    // Update is called once per frame
    void Update()
    {       
        DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        // TotalMilliseconds includes a fraction. For example, 1.5004 s after the epoch gives
        // 1500.4.
        double current_timestamp = (System.DateTime.UtcNow - epochStart).TotalMilliseconds;

        // Rounding drops the fraction (1500.4 becomes "1500"), so the string holds only digits.
        // Midpoint values round to even.
        timestamp = Math.Round(current_timestamp).ToString();
    }

    /// <summary>
    /// Each setter takes a single string, a shape a UnityEvent with a string argument can bind to,
    /// and overwrites the static field with no validation.
    /// </summary>
    public void SetEmail(string _strin)
    {
        email = _strin;
    }
    public void SetEmailPassword(string _strin)
    {
        emailPassword = _strin;
    }
    public void SetPhoneNumber(string _strin)
    {
        phoneNumber = _strin;
    }
    public void SetPhoneConfirmationCode(string _strin)
    {
        phoneConfirmationCode = _strin;
    }
    public void SetPhoneCountryCode(string _strin)
    {
        phoneCountryCode = _strin;
    }
    public void SetWish(string _strin)
    {
        wish = _strin;
    }
    public void SetPlayerName(string _strin)
    {
        playerName = _strin;
    }
}

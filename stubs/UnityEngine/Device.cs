// Stand-in for Unity's device and platform classes: Input (touches and sensors set by the caller),
// Time, Screen, Handheld, Application, SystemInfo (read from this machine), PlayerPrefs, Debug and
// JsonUtility.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public class Compass
    {
        public bool enabled;
        public float headingAccuracy;
        public float magneticHeading;
        public Vector3 rawVector;
        public float trueHeading;
    }

    public class Gyroscope
    {
        public bool enabled;
        public Vector3 gravity;
        public Vector3 rotationRate;
        public Vector3 rotationRateUnbiased;
        public Vector3 userAcceleration;
    }

    public enum LocationServiceStatus
    {
        Stopped,
        Initializing,
        Running,
        Failed
    }

    public struct LocationInfo
    {
        public float latitude;
        public float longitude;
        public float altitude;
        public float horizontalAccuracy;
        public double timestamp;
    }

    public class LocationService
    {
        public bool isEnabledByUser;
        public LocationServiceStatus status;
        public LocationInfo lastData;

        // A stopped service starts initializing; Running or Failed is the device's answer, set by the caller.
        public void Start()
        {
            if (this.status == LocationServiceStatus.Stopped)
            {
                this.status = LocationServiceStatus.Initializing;
            }
        }
    }

    // The device's touches and sensors; the caller sets them.
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static Vector3 acceleration;
        public static Compass compass = new Compass();
        public static Gyroscope gyro = new Gyroscope();
        public static LocationService location = new LocationService();

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        internal static void Reset()
        {
            touches = new Touch[0];
            acceleration = new Vector3();
            compass = new Compass();
            gyro = new Gyroscope();
            location = new LocationService();
        }
    }

    public static class Time
    {
        public static float time
        {
            get { return (float)Host.now; }
        }

        public static float deltaTime
        {
            // Fixed at one sixtieth of a second here; Unity's value is the measured time of the
            // last frame.
            get { return 1f / 60f; }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed here; Unity reports the current screen or window height in pixels.
        /// </summary>
        public static int height = 1920;
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            Console.WriteLine("[Handheld] the phone vibrates");
        }
    }

    public enum SystemLanguage
    {
        Arabic, Chinese, Danish, Dutch, English, Estonian, Finnish, French, German, Greek, Hungarian,
        Italian, Japanese, Korean, Norwegian, Polish, Portuguese, Russian, Spanish, Swedish, Turkish,
        Unknown
    }

    public static class Application
    {
        public static SystemLanguage systemLanguage
        {
            get
            {
                string language = CultureInfo.CurrentCulture.EnglishName.Split(' ')[0];
                return Enum.TryParse(language, out SystemLanguage found) ? found : SystemLanguage.Unknown;
            }
        }

        public static string version
        {
            get
            {
                // Taken from the version of an assembly named Assembly-CSharp, or empty if none is
                // loaded; Unity returns the version set in the player settings.
                Assembly game = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Assembly-CSharp");
                return game != null ? game.GetName().Version.ToString(3) : string.Empty;
            }
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("[Application] the phone opens " + url);
        }
    }

    public enum DeviceType
    {
        Unknown,
        Handheld,
        Console,
        Desktop
    }

    // Reads this machine.
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName; }
        }

        public static string deviceModel
        {
            get { return RuntimeInformation.OSArchitecture + " " + RuntimeInformation.FrameworkDescription; }
        }

        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        public static DeviceType deviceType
        {
            // Always Desktop here, even for code written for phones; Unity reports Handheld on a
            // phone.
            get { return DeviceType.Desktop; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }
    }

    // Values live in memory; Save writes them to a file that the next start reads.
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "PlayerPrefs.txt"; }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out string value) ? value : string.Empty;
        }

        public static void Save()
        {
            // Only this call writes the file here; Unity also saves PlayerPrefs when the
            // application quits.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        internal static void Forget()
        {
            values = null;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine("[Log] " + message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("[Warning] " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("[Error] " + message);
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            // Public properties are written too here, while Unity's JsonUtility writes only
            // serializable fields and leaves properties out.
            return JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true });
        }
    }
}

// Stand-in for Firebase Remote Config. Its server holds no values of its own, so a fetch succeeds
// with nothing, and every key resolves to the default the app set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }

    public enum FetchFailureReason
    {
        Invalid,
        Throttled,
        Error
    }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public DateTime FetchTime { get; internal set; }
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
    }

    public class ConfigValue
    {
        private readonly object value;

        internal ConfigValue(object value)
        {
            this.value = value;
        }

        public string StringValue
        {
            get { return Convert.ToString(this.value, CultureInfo.InvariantCulture) ?? string.Empty; }
        }

        public long LongValue
        {
            get { return long.TryParse(this.StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out long v) ? v : 0; }
        }
    }

    public static class FirebaseRemoteConfig
    {
        private static IDictionary<string, object> defaults = new Dictionary<string, object>();
        private static Dictionary<string, object> fetched = new Dictionary<string, object>();
        private static Dictionary<string, object> activated = new Dictionary<string, object>();

        public static ConfigInfo Info { get; } = new ConfigInfo();

        public static void SetDefaults(IDictionary<string, object> defaultsMap)
        {
            defaults = new Dictionary<string, object>(defaultsMap);
        }

        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            // cacheExpiration is ignored and no fetch is ever throttled here, unlike the real
            // service.
            fetched = new Dictionary<string, object>();
            Info.LastFetchStatus = LastFetchStatus.Success;
            Info.FetchTime = DateTime.UtcNow;
            return Task.CompletedTask;
        }

        public static bool ActivateFetched()
        {
            // Always true here, even when nothing new was fetched; the real call gives false when
            // there are no fetched values to activate.
            activated = fetched;
            return true;
        }

        // The activated value, else the default.
        public static ConfigValue GetValue(string key)
        {
            object value;
            if (!activated.TryGetValue(key, out value))
            {
                defaults.TryGetValue(key, out value);
            }
            return new ConfigValue(value);
        }
    }
}

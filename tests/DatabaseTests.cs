/*
 * These tests check FirebaseRemoteConfigController colours and the writes of
 * FirebaseDatabaseController. Most tests sign in through EngineTest, make the database ready with
 * ReadyDatabase, call a submit or update method, and read the stored values back with Read. Values
 * come back as strings, or as Dictionary<string, object> for paths with children, and a path never
 * written reads as null.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Database;
using Firebase.RemoteConfig;
using UnityEngine;
using Xunit;

public class DatabaseTests : EngineTest
{
    private static object Read(string path)
    {
        // This blocks on Result, so the read finishes before the test goes on and needs no Host
        // frame.
        return FirebaseDatabase.DefaultInstance.GetReference(path).GetValueAsync().Result.Value;
    }

    private static FirebaseDatabaseController ReadyDatabase(GameObject go)
    {
        FirebaseDatabaseController database = go.AddComponent<FirebaseDatabaseController>();
        Host.Call(database.Initialize);
        // 0.6 s is used because the next test shows OnDatabaseReady still unraised at 0.5 s and
        // raised by 0.6 s.
        Host.Run(0.6f);
        return database;
    }

    [Fact]
    public void RemoteSettingsSetTheColoursFromTheFetchAndKeepOneThatIsNoColour()
    {
        FirebaseRemoteConfigController remote = Make<FirebaseRemoteConfigController>("AppController");
        // The colour and the ready flag are cleared first, so the asserts can only pass if the
        // fetch sets them again.
        AppController.colour_active = new Color();
        AppController.remoteConfigReady = false;
        Host.Call(remote.InitializeFirebaseRemoteSettings);
        Host.Frame();
        Assert.True(AppController.remoteConfigReady);
        Assert.Equal(new Color(0xF9 / 255f, 0x89 / 255f, 0x3D / 255f, 1f), AppController.colour_active);
        Assert.Equal(new Color(0xB3 / 255f, 0xB3 / 255f, 0xB3 / 255f, 1f), AppController.colour_info);

        Color passive = AppController.colour_passive;
        // The overrides are hex digits taken in pairs as red, green and blue. "000080" gives (0,
        // 0, 128/255, 1), as the assert below expects. "zz" is no colour, so colour_passive must
        // keep its earlier value.
        FirebaseRemoteConfig.SetDefaults(new Dictionary<string, object> { { "colour_active", "000080" }, { "colour_passive", "zz" } });
        Host.Call(remote.FetchData);
        Host.Frame();
        Assert.Equal(new Color(0f, 0f, 0x80 / 255f, 1f), AppController.colour_active);
        Assert.Equal(passive, AppController.colour_passive);
    }

    [Fact]
    public void InitializeWritesTheProfileAndRaisesOnDatabaseReadyOnceOnTheLoop()
    {
        GameObject go = SignIn();
        AppController app = go.GetComponent<AppController>();
        FirebaseDatabaseController database = go.AddComponent<FirebaseDatabaseController>();
        int ready = 0;
        database.OnDatabaseReady.AddListener(() => ready++);
        Host.Call(database.Initialize);
        Host.Run(0.5f);
        Assert.Equal(0, ready);
        Host.Run(0.1f);
        // The event is expected to be raised once, and only between 0.5 s and 0.6 s of loop time,
        // not during Initialize itself.
        Assert.Equal(1, ready);

        string profile = "userProfile/" + AppController.userID;
        Assert.Equal("1000", Read(profile + "/settings/maxTravelDistance"));
        Assert.Equal(AppController.systemLanguage, Read(profile + "/settings/systemLanguage"));
        Assert.Equal(Application.version, Read(profile + "/info/version"));
        Assert.Equal("Desktop", Read(profile + "/info/deviceType"));
        Assert.Equal(SystemInfo.operatingSystem, Read(profile + "/info/operatingSystem"));

        app.SetEmail("player@example.org");
        app.SetPhoneCountryCode("+358");
        app.SetPhoneNumber("401234567");
        app.SetPlayerName("Orb");
        database.UpdateEmail();
        database.UpdatePhone();
        database.UpdatePlayername();
        Assert.Equal("player@example.org", Read(profile + "/settings/authentication/email"));
        // The phone number is stored as the country code and number joined: "+358" and "401234567"
        // give "+358401234567".
        Assert.Equal("+358401234567", Read(profile + "/settings/authentication/phoneNumber"));
        Assert.Equal("Orb", Read(profile + "/settings/playerName"));
    }

    [Fact]
    public void AWriteBeforeTheDatabaseIsReadyIsDroppedAndInitializeWithoutAUserWritesNoProfile()
    {
        FirebaseDatabaseController database = Make<FirebaseDatabaseController>("AppController");
        // A write made before initialisation must be dropped and logged. It also starts the
        // initialisation, which without a signed-in user logs the UpdateUserInfo failure and
        // writes no profile.
        Host.Call(() => database.UpdateDatabaseDirectly("early/value", "1"));
        Host.Run(0.6f);
        Assert.Null(Read("early/value"));
        Assert.Contains("databaseReference do not exists", this.log.ToString());
        // The write scheduled the initialisation, which finds no signed-in user.
        Assert.Contains("InitializeFirebaseDatabase", this.log.ToString());
        Assert.Contains("UpdateUserInfo FAIL", this.log.ToString());
        Assert.Null(Read("userProfile/settings"));

        // This is called directly and read back at once, so the write is expected to be stored
        // synchronously once the database is ready.
        database.UpdateDatabaseDirectly("early/value", "2");
        Assert.Equal("2", Read("early/value"));
    }

    [Fact]
    public void SubmitWishWritesTheWishAndLocationUnderOneTimestamp()
    {
        GameObject go = SignIn();
        FirebaseDatabaseController database = ReadyDatabase(go);
        go.GetComponent<AppController>().SetWish("a sunny day");
        AppController.currentLatitude = 60.17f;
        AppController.currentLongitude = 24.94f;
        Host.Call(database.SubmitWish);

        var wishes = (Dictionary<string, object>)Read("userWishes/" + AppController.userID);
        // The wish is keyed by AppController.timestamp, and the location is written under the same
        // key. Single checks that only one entry was made.
        var wish = (Dictionary<string, object>)wishes[AppController.timestamp];
        Assert.Single(wishes);
        Assert.Equal("a sunny day", wish["wish"]);
        var location = (Dictionary<string, object>)wish["location"];
        // Coordinates are stored as float.ToString text, and the expected values are formatted the
        // same way, so the comparison holds in any culture.
        Assert.Equal((60.17f.ToString(), 24.94f.ToString()), (location["lat"], location["lon"]));
    }

    [Fact]
    public void SubmitLocationWritesTheHalosCurrentLocation()
    {
        GameObject go = SignIn();
        FirebaseDatabaseController database = ReadyDatabase(go);
        GameObject halo = Make("Halo");
        halo.SetActive(false);
        database.haloController = halo.AddComponent<HaloController>();
        // x is read as the longitude and y as the latitude: (24.94, 60.17) must store lat 60.17
        // and lon 24.94.
        database.haloController.currentLocation = new Vector2(24.94f, 60.17f);
        Host.Call(database.SubmitLocation);

        string place = "lastLocation/" + AppController.userID + "/places/" + AppController.timestamp;
        Assert.Equal(60.17f.ToString(), Read(place + "/lat"));
        Assert.Equal(24.94f.ToString(), Read(place + "/lon"));
    }

    [Fact]
    public void PhoneshakeRecordsAReadingAFrameForTheSetDurationAndWritesTheTelemetry()
    {
        GameObject go = SignIn();
        FirebaseDatabaseController database = ReadyDatabase(go);
        FirebaseRemoteConfigController remote = go.AddComponent<FirebaseRemoteConfigController>();
        Host.Call(remote.InitializeFirebaseRemoteSettings);
        DeviceGyro gyro = go.AddComponent<DeviceGyro>();
        // OnMotionFinish is wired to SubmitMotion, so when a recording ends its telemetry is
        // written to the database.
        gyro.OnMotionFinish.AddListener(database.SubmitMotion);
        Host.Frame();
        Assert.True(Input.gyro.enabled);

        Input.acceleration = new Vector3(0.5f, 0f, -1f);
        Input.gyro.rotationRate = new Vector3(3f, 0f, 0f);
        Host.Call(gyro.SubmitMotion);
        // At 9.9 s the recording must not be finished. By 10.1 s it must be, with telemetry set,
        // so the duration from the remote settings falls between the two.
        Host.Run(9.9f);
        Assert.Null(DeviceGyro.currentMotionData.telemetry);
        Host.Run(0.2f);

        string telemetry = DeviceGyro.currentMotionData.telemetry;
        // Splitting on the reading text and subtracting one counts its occurrences. 600 identical
        // readings are expected, one for each frame of the recording.
        Assert.Equal(600, telemetry.Split("{accel:(0.5, 0, -1) , ").Length - 1);
        Assert.Contains("rotationRate:(3, 0, 0)", telemetry);
        Assert.Equal(2, this.log.ToString().Split("[Handheld]").Length - 1);
        var shakes = (Dictionary<string, object>)Read("phoneshakeTelemetry/" + AppController.userID);
        // Exactly one shake entry is expected. Its key is not checked, only its telemetry and
        // latitude.
        var shake = (Dictionary<string, object>)shakes.Values.Single();
        Assert.Equal(telemetry, shake["telemetry"]);
        Assert.Equal(AppController.currentLatitude.ToString(), ((Dictionary<string, object>)shake["location"])["lat"]);
    }
}

/*
 * These tests check AppController and DataStorage. Each test builds its object with EngineTest's
 * Make helpers and runs one Host.Frame so that start-up code runs. It then reads static
 * AppController fields, or counts calls to listeners that were registered before that frame.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class AppTests : EngineTest
{
    [Fact]
    public void AppControllerParsesColoursStampsEachFrameAndRaisesItsEvents()
    {
        AppController app = Make<AppController>("AppController");
        Host.Frame();

        Assert.Equal(new Color(0xF9 / 255f, 0x89 / 255f, 0x3D / 255f, 1f), AppController.colour_active);
        Assert.Equal(new Color(0x7E / 255f, 0xD3 / 255f, 0x21 / 255f, 1f), AppController.colour_unlocked);
        Assert.Equal(Application.systemLanguage.ToString(), AppController.systemLanguage);
        long stamp = long.Parse(AppController.timestamp);
        // The timestamp is expected to be Unix milliseconds taken less than a second ago, with -1
        // allowing a stamp one millisecond ahead. For example, a stamp 1000 ms old passes and one
        // 1001 ms old fails.
        Assert.InRange(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - stamp, -1, 1000);

        int ups = 0, downs = 0;
        bool? enabled = null;
        AppController.InterfaceLevelUp up = () => ups++;
        AppController.InterfaceLevelDown down = () => downs++;
        AppController.ButtonInterfaceEnable enable = b => enabled = b;
        AppController.OnInterfaceLevelUp += up;
        AppController.OnInterfaceLevelDown += down;
        AppController.OnButtonInterfaceEnable += enable;
        app.InterfaceUp();
        app.InterfaceDown();
        app.InterfaceDown();
        app.SetButtonInterfaceEnable(false);
        // The handlers are removed because these events are static: left attached, they would
        // outlive this test and count in later ones.
        AppController.OnInterfaceLevelUp -= up;
        AppController.OnInterfaceLevelDown -= down;
        AppController.OnButtonInterfaceEnable -= enable;

        Assert.Equal((1, 2, false), (ups, downs, enabled));
    }

    [Fact]
    public void DataStorageTellsAFirstStartFromOneAfterSaveAll()
    {
        // prefsPath is the file that EngineTest names in UNITY_PLAYERPREFS. Deleting it makes this
        // start a new install, so OnNewInstall fires rather than OnLoaded.
        File.Delete(prefsPath);
        (int newInstall, int loaded) = StartDataStorage();
        Assert.Equal((1, 0), (newInstall, loaded));

        DataStorage.SaveAll();
        // A new start reads the file that SaveAll wrote.
        Host.Reset();
        (newInstall, loaded) = StartDataStorage();
        Assert.Equal((0, 1), (newInstall, loaded));
    }

    private static (int, int) StartDataStorage()
    {
        // The listeners are added before Host.Frame, so the event that the start-up raises is
        // counted.
        DataStorage storage = Make<DataStorage>("AppController");
        int newInstall = 0, loaded = 0;
        storage.OnNewInstall.AddListener(() => newInstall++);
        storage.OnLoaded.AddListener(() => loaded++);
        Host.Frame();
        return (newInstall, loaded);
    }
}

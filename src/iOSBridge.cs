/*
 * Connects the BgLocationService members start, stop, sendUserID and sendToken to native functions
 * linked into the iOS app binary. Calls go through static underscore wrappers around the DllImport
 * declarations, and the instance methods forward to those wrappers. Locations are not reported
 * back through this class.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class IOSBridge : BgLocationService
{
    /// <summary>
    /// "__Internal" resolves the symbol from code statically linked into the player, as used on
    /// iOS, rather than from a separate library.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void startLocationService();

    [DllImport("__Internal")]
    private static extern void stopLocationService();

    /// <summary>
    /// Passes the token to the native side for its own Firebase sign-in.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void authWithFirebase(string strToken);

    /// <summary>
    /// Passes the user id to the native side.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void setUserID(string strUserID);

    public static void _startLocationService()
    {
        startLocationService();
    }

    public static void _stopLocationService()
    {
        stopLocationService();
    }

    public static void _authWithFirebase(string strToken)
    {
        authWithFirebase(strToken);
    }

    public static void _setUserID(string strUserID)
    {
        setUserID(strUserID);
    }

    /// <summary>
    /// start and stop only forward to native code; nothing is tracked on the C# side.
    /// </summary>
    public void start()
    {
        _startLocationService();
    }

    public void stop()
    {
        _stopLocationService();
    }

    public void sendUserID(string userID)
    {
        _setUserID(userID);
    }

    public void sendToken(string token)
    {
        _authWithFirebase(token);
    }

    // The plug-in keeps no locations for the game to read or delete.
    public string getLocations()
    {
        return string.Empty;
    }

    public void deleteOld(long time)
    {
    }
}

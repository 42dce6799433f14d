/// <summary>
/// Hands out the native background location service.
/// </summary>
public static class LocationServiceFactory
{
    private static BgLocationService service;

    public static BgLocationService GetService()
    {
        if (service == null)
        {
            service = new IOSBridge();
        }
        return service;
    }
}

/// <summary>
/// Start, stop, read, prune and identify calls for a background location service.
/// </summary>
public interface BgLocationService {
  void start();
  void stop();
  string getLocations();
  void deleteOld(long time);
  void sendUserID (string userID);
  void sendToken(string token);
}

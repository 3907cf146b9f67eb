public static class Config
{
    public static bool isAdFree = false;

    // Seconds between two reconnect attempts after the connection is lost.
    public static float reconnectOffset = 2f;

    // How long the rewarded ad's extra balance lasts, and how much it adds.
    public static int rewardedAdResetHours = 1;
    public static int rewardedAdBalance = 5000;

    public static string tocUrl = "https://example.com/terms";
    public static string storeAdressId = "com.example.forexgame";

    // The game server; the start may point it elsewhere.
    public static string serverAddress = "ws://127.0.0.1:8765";

    public static string adMobAppId = "ca-app-pub-0000000000000000~0000000000";
    public static string bannerAdUnitId = "ca-app-pub-0000000000000000/0000000000";
    public static string rewardedAdUnitId = "ca-app-pub-0000000000000000/0000000001";
}

using OnlineLibs;

public static class NativePlatformUtils
{
    /// <summary>
    /// Opens the network settings of the device outside the game.
    /// </summary>
    public static void OpenWifiSetting()
    {
        InGameBrowser.TELTENO_IGBOpenURL("App-Prefs:root=WIFI", true);
    }
}

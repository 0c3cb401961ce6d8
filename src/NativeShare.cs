using OnlineLibs;

/// <summary>
/// The platform's share sheet, through the native library.
/// </summary>
public static class NativeShare
{
    /// <summary>
    /// The native entry takes the subject before the url and the file path.
    /// </summary>
    public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser, string chooserText)
    {
        OnlineLibsCBridge.TELTENO_NativeShare(body, subject, url, filePath, mimeType, chooser, chooserText);
    }
}

using UnityEngine;

public static class OpenInFileBrowser
{
    /// <summary>
    /// Opens the folder with the system's handler for file URLs, as TrackImageItem opens a file.
    /// </summary>
    public static void Open(string folder)
    {
        Application.OpenURL("file:///" + folder);
    }
}

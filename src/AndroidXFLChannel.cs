using UnityEngine;

/// <summary>
/// The Android channel of the XFL platform.
/// </summary>
public class AndroidXFLChannel : IAndroidChannel
{
    public void QuitApp()
    {
        Application.Quit();
    }
}

using System.IO;
using UnityEngine;
using UnityEngine.Android;

public class ShareUtils : MonoBehaviour
{
    private string screenshotPath;

    public static bool HasPermission()
    {
        return Permission.HasUserAuthorizedPermission(Permission.ExternalStorageWrite);
    }

    // Asks for the permission when it is not granted, and then returns false.
    public static bool CheckRequestPermission()
    {
        if (HasPermission())
        {
            return true;
        }
        Permission.RequestUserPermission(Permission.ExternalStorageWrite);
        return false;
    }

    // The screenshot is captured once a game and shared as a PNG file.
    public void ScreenshotEncodeAndShare()
    {
        if (screenshotPath == null)
        {
            screenshotPath = Path.Combine(Application.persistentDataPath, "screenshot.png");
            File.WriteAllBytes(screenshotPath, ScreenCapture.CaptureScreenshotAsTexture().EncodeToPNG());
        }
        new NativeShare().AddFile(screenshotPath).Share();
    }

    public void Reset()
    {
        screenshotPath = null;
    }
}

// Stand-in for the device and its services: the permission dialog, the renderer's screen capture, and the sign-in service.
using System;
using System.Collections.Generic;
using SkiaSharp;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        // No renderer here: the capture is a blank placeholder image.
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(360, 640);
    }

    public class Texture2D : Object
    {
        private int width;
        private int height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public byte[] EncodeToPNG()
        {
            using (SKBitmap bitmap = new SKBitmap(width, height))
            {
                bitmap.Erase(SKColors.White);
                return bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
            }
        }
    }

    public class LocalUser
    {
        public bool authenticated { get; private set; }

        // The local player is signed in at once.
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("Social: signed in");
            callback(true);
        }
    }

    public static class Social
    {
        public static LocalUser localUser = new LocalUser();

        public static void ShowLeaderboardUI() => Debug.Log("Social: leaderboard opened");
    }
}

namespace UnityEngine.Android
{
    public static class Permission
    {
        public const string ExternalStorageWrite = "android.permission.WRITE_EXTERNAL_STORAGE";

        private static HashSet<string> granted = new HashSet<string>();

        public static bool HasUserAuthorizedPermission(string permission) => granted.Contains(permission);

        // The dialog, where the user allows; the app gets its focus back in the next frame.
        public static void RequestUserPermission(string permission)
        {
            granted.Add(permission);
            EngineHost.focusReturns = true;
        }
    }
}

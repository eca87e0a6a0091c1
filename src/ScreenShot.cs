using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Renders a camera into a PNG at persistentDataPath/&lt;folder&gt;/&lt;fileName&gt;.png. Path and
/// LastScreenShot hold the file and texture of the last shot.
/// </summary>
public static class ScreenShot
{
    public static string Path;
    public static Texture2D LastScreenShot;

    /// <summary>
    /// A new file name (no extension) from the current time.
    /// </summary>
    public static string ScreenShotName()
    {
        return "screen_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff");
    }

    public static string ScreenShotName(int width, int height)
    {
        return string.Format("screen_{0}x{1}_{2}", width, height, DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff"));
    }

    /// <summary>
    /// A shot at screen size.
    /// </summary>
    public static void TakeScreenShot(string folder, string fileName, Camera cam)
    {
        TakeScreenShot(folder, fileName, Screen.width, Screen.height, cam);
    }

    public static void TakeScreenShot(string folder, string fileName, int width, int height, Camera cam)
    {
        RenderTexture rt = new RenderTexture(width, height, 24);
        RenderTexture oldTarget = cam.targetTexture;
        cam.targetTexture = rt;
        cam.Render();
        RenderTexture.active = rt;
        Texture2D shot = new Texture2D(width, height, TextureFormat.RGB24, false);
        shot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        shot.Apply();
        cam.targetTexture = oldTarget;
        RenderTexture.active = null;
        UnityEngine.Object.Destroy(rt);

        shot.name = fileName;
        // System.IO.Path is spelled out: Path here is this class's field.
        string dir = System.IO.Path.Combine(Application.persistentDataPath, folder);
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
        string file = System.IO.Path.Combine(dir, fileName + ".png");
        File.WriteAllBytes(file, shot.EncodeToPNG());
        Path = file;
        LastScreenShot = shot;
    }
}

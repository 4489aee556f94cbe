// A stand-in for the gallery plug-in (see README.md): the device gallery is a folder named by the
// album under Application.persistentDataPath.
using System.IO;
using UnityEngine;

public static class ScreenshotManager
{
    public static void SaveImage(Texture2D texture, string fileName, string albumName, string fileType)
    {
        string folder = Path.Combine(Application.persistentDataPath, albumName);
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, Path.ChangeExtension(fileName, fileType)), texture.EncodeToPNG());
    }
}

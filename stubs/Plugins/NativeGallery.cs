// Stand-in for the NativeGallery plug-in (the device gallery): the gallery is the folder
// <persistentDataPath>/Gallery/<album>; saving is always permitted.
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission { Granted }

    public static Permission SaveImageToGallery(byte[] mediaBytes, string album, string filename)
    {
        string dir = Path.Combine(Application.persistentDataPath, "Gallery", album);
        Directory.CreateDirectory(dir);
        File.WriteAllBytes(Path.Combine(dir, filename), mediaBytes);
        return Permission.Granted;
    }
}

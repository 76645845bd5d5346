// Stand-in for the NativeShare plugin, the device's share sheet: it logs what it was given.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
    private List<string> files = new List<string>();

    public NativeShare AddFile(string filePath)
    {
        files.Add(filePath);
        return this;
    }

    public void Share() => Debug.Log("Share: " + string.Join(", ", files));
}

/*
 * Asset listing sound names under a shared base path.
 */
using UnityEngine;

public class SoundDataPack: ScriptableObject {
    public string basePath;
    public string[] names;
}

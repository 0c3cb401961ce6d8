/*
 * Asset holding a single main-menu sound entry that is not tied to one environment.
 */
using UnityEngine;

public class EnvironmentSharedSoundpackDef : ScriptableObject
{
    public SoundDefine.SoundInfo mainmenu;
}

/*
 * Asset holding sound entries for branch and trunk growth, trunk, perfect and great feedback, seed
 * collection and losing; several are SoundInfoArray sets.
 */
using UnityEngine;

public class GameObjectSoundpackDef : ScriptableObject
{
    public SoundDefine.SoundInfoArray   branchGrows;
    public SoundDefine.SoundInfo        trunkGrows;
    public SoundDefine.SoundInfoArray trunkRight;
    public SoundDefine.SoundInfoArray   perfect;
    public SoundDefine.SoundInfoArray   great;
    public SoundDefine.SoundInfo        collectSeed;
    public SoundDefine.SoundInfo        lose;
}

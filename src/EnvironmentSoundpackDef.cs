/*
 * Asset holding the music, lose music and ambience for one environment type, which defaults to
 * desert.
 */
using UnityEngine;

public class EnvironmentSoundpackDef : ScriptableObject
{
    public string m_name;
    public SoundDefine.ENVIRONMENT_TYPE type = SoundDefine.ENVIRONMENT_TYPE.DESERT;

    public SoundDefine.SoundInfo music;
    public SoundDefine.SoundInfo loseMusic;
    public SoundDefine.SoundInfo ambience;
}

/*
 * Asset holding one character's sound set, named by m_name. Footsteps come as a separate array for
 * each ground type (desert, jungle, spaceship), and shooting and anger also come as arrays of
 * variants. Jumping, landing, dying, reviving, dashing, laughing, surprise and being rescued each
 * have a single entry.
 */
using UnityEngine;

public class CharacterSoundpackDef : ScriptableObject
{
    public  string              m_name;

	// sfx
    public  SoundDefine.SoundInfo[] footStep_desert;
    public  SoundDefine.SoundInfo[] footStep_jungle;
    public  SoundDefine.SoundInfo[] footStep_spaceship;
    public  SoundDefine.SoundInfo[] shoot;
    public  SoundDefine.SoundInfo   impactWeaponHitObstacle;
    public  SoundDefine.SoundInfo   jump;
    public  SoundDefine.SoundInfo   doubleJump;
    public  SoundDefine.SoundInfo   landing;
    public  SoundDefine.SoundInfo   die;
    public  SoundDefine.SoundInfo   revive;
    public  SoundDefine.SoundInfo   dash;
    public  SoundDefine.SoundInfo   laugh;
    public  SoundDefine.SoundInfo[] angry;
    public  SoundDefine.SoundInfo   surprise;
    public  SoundDefine.SoundInfo   beRescued;
}

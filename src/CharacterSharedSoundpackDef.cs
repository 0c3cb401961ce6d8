/*
 * Asset holding sound entries not tied to one character: portal entry and transition, shield and
 * impact hits on obstacles or enemies, down-attack sounds, rescue and falling into water.
 */
using UnityEngine;

public class CharacterSharedSoundpackDef : ScriptableObject
{
    public SoundDefine.SoundInfo enterPortal;
    public SoundDefine.SoundInfo enterPortalTransition;
    public SoundDefine.SoundInfo impactHitObstacle;
    public SoundDefine.SoundInfo shieldHitObstacle;
    public SoundDefine.SoundInfo shieldHitEnemy;
    public SoundDefine.SoundInfo downAttackLand;
    public SoundDefine.SoundInfo downAttackWhoosh;
    public SoundDefine.SoundInfo[] downAttackSmall;
    public SoundDefine.SoundInfo mcRescue;
    public SoundDefine.SoundInfo mcFallWater;
}

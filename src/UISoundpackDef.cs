/*
 * Asset holding UI sound entries for button clicks, action phase start, main-menu music,
 * countdown, gacha start and per-rarity results, shop appearance and collecting.
 */
using UnityEngine;

public class UISoundpackDef : ScriptableObject {
    public SoundDefine.SoundInfo    buttonClick;
    public SoundDefine.SoundInfo    startActionPhase;
    public SoundDefine.SoundInfo    mainMenuMusic;
    public SoundDefine.SoundInfo    countDown;
    public SoundDefine.SoundInfo    gacha_start;
    public SoundDefine.SoundInfo    gacha_common;
    public SoundDefine.SoundInfo    gacha_rare;
    public SoundDefine.SoundInfo    gacha_epic;
    public SoundDefine.SoundInfo    appear_in_shop;
    public SoundDefine.SoundInfo    collect;
}

/*
 * Holds sound ids as nested enums, plus serializable sound data. SoundInfoArray picks entries from
 * its list in three ways, and SoundInfoData groups the sound packs, creating only its two list
 * fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class SoundDefine
{
    #region ENUM
    public enum GroupName
    {
        SFX = 0,
        UI,
        UseMusicMixer,
        Facial,
    };

    [Serializable]
    public enum ENVIRONMENT_TYPE
    {
        NONE = 0,
        DESERT,
    }
    public enum CHARACTER
    {
        NONE = 0
    }
    public enum CHARACTER_SHARED
    {
        NONE = 0,
        MAIN_MENU
    }
    public enum ENVIRONMENT
    {
        NONE = 0
    }
    public enum ENVIRONMENT_SHARED
    {
        NONE = 0,
        MAIN_MENU
    }

    public enum UI
    {
        NONE = 0,
        CLICK_BUTTON = 1,
        START_AP = 2,
        COUNTDOWN = 3,
        GACHA_START = 4,
        GACHA_RESULT_COMMON = 5,
        GACHA_RESULT_RARE = 6,
        /// <summary>
        /// Unnumbered members follow the previous value, so GACHA_RESULT_EPIC is 7, BACK 9 and
        /// COLLECT 10.
        /// </summary>
        GACHA_RESULT_EPIC,
        GACHA_APPEAR_IN_SHOP = 8,
        BACK,
        COLLECT,
    }

    
    public enum GAMEOBJECT
    {
        BRANCH_GROWS = 0,
        TRUNK_GROWS,
        TRUNK_RIGHT,
        FIRST_PERFECT,
        PERFECT_SEQUENCE,
        GREAT,
        LOSE,
        COLLECT,
        /// <summary>
        /// Unlike the other enums, NONE here is the last member, with value 8.
        /// </summary>
        NONE
    }
    #endregion ENUM

    #region CUSTOM_CLASS
    [Serializable]
    public struct SoundInfo
    {
        public string name;
        public bool loop;
        public bool pitch;
    };

    [Serializable]
    public class SoundInfoArray
    {
        public List<SoundInfo> soundInfoList;
        private int currentItemIndexInSequence = -1;
        public SoundInfo GetRandom()
        {
            // The int overload excludes the maximum, so any index can come back; on an empty list
            // Range returns 0 and the indexer throws.
            int randomItemIndex = UnityEngine.Random.Range(0, soundInfoList.Count);
            return soundInfoList[randomItemIndex];
        }

        public SoundInfo GetRandomSpecial()
        {
            // Picks from all but the last two entries and moves the pick to the end, so an item
            // just picked cannot be drawn on the next two calls; with 5 entries only indices 0 to
            // 2 can be drawn.
            int randomItemIndex = UnityEngine.Random.Range(0, soundInfoList.Count - 2);
            SoundInfo soundInfo = soundInfoList[randomItemIndex];
            soundInfoList.RemoveAt(randomItemIndex);
            soundInfoList.Add(soundInfo);
            return soundInfo;
        }

        public SoundInfo GetRandomSequence(bool isNewSequence)
        {
            // A new sequence starts at a random index and later calls step forward and wrap, so
            // with 3 items starting at 2 the picks run 2, 0, 1. The index starts at -1, so a first
            // call without a new sequence returns item 0.
            if (isNewSequence)
                currentItemIndexInSequence = UnityEngine.Random.Range(0, soundInfoList.Count);
            else
                currentItemIndexInSequence = (currentItemIndexInSequence + 1) % soundInfoList.Count;
            return soundInfoList[currentItemIndexInSequence];
        }
    };

    [Serializable]
    public class SoundInfoData
    {
        public List<CharacterSoundpackDef>                          characterSoundPacks;
        public CharacterSharedSoundpackDef                          characterSharedSoundPack;
        public List<EnvironmentSoundpackDef>                        environmentSoundPacks;
        public UISoundpackDef                                       uiSoundPack;
        public GameObjectSoundpackDef                               gameObjectSoundPack;
        public EnvironmentSharedSoundpackDef                        environmentSharedSoundPack;

        /// <summary>
        /// Only the two lists are created here; the single pack fields stay null until they are
        /// assigned or deserialized.
        /// </summary>
        public SoundInfoData()
        {
            characterSoundPacks                                     = new List<CharacterSoundpackDef>();
            environmentSoundPacks                                   = new List<EnvironmentSoundpackDef>();
        }
    };
    #endregion CUSTOM_CLASS
}

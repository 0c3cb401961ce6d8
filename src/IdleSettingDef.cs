/*
 * Asset listing idle ranks, each pairing a required pet count with gold per hour, plus a cap on
 * stacked hours.
 */
using UnityEngine;
using System.Collections.Generic;

public class IdleSettingDef : ScriptableObject
{
    [System.Serializable]
    public struct IdleRank
    {
        public int NumberOfPetRequirement;
        public int GoldPerHour;
    }

    [HideInInspector]
    public List<IdleRank> RankList;

    public float MaxStackHours = 3;
}

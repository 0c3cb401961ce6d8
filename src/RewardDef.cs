/*
 * Asset holding reward tuning: the length window for the first reward and the step to each later
 * one, firefly and gold chest contents, daily reward weeks, and free-chest cooldowns, daily count
 * and firefly rate.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardDef : ScriptableObject {

    [Header("Length to drop reward")]
    public int MinLengthToGet1stReward = 300;
    public int MaxLengthToGet1stReward = 500;
    public int AdditionLengthToGetNextReward = 300;
    
    public List<float> MaxFireFliesInChest = null; // corresponding with length
    public List<int> MaxFireFliesInChestPerDay = null; // corresponding with big day of level

    /// <summary>
    /// The rate fields below are percentages that the Inspector slider keeps within 0 to 100.
    /// </summary>
    [Space(10.0f)]
    [Header("Firefly in chest")]
    [Range(0, 100)]
    public float FireflyDefaultRateDrop = 50f;
    [Range(0, 100)]
    public float FireflyAddtionalRateDrop = 5f;
    [Range(0, 100)]
    public float FireflyMaxRateDrop = 100f;

    [Space(10.0f)]
    [Header("Coin in chest")]
    public int MinGoldInChest = 50;
    public int MaxGoldInChest = 100;

    [Space(30.0f)]
    [Header("Daily rewards setting")]
    public List<DailyRewardMgr.Week> WeekList;

    [Space(30.0f)]
    [Header("Free chest setting")]
    public float FreeRewardLongCooldown = 2 * 60 * 60;
    public float FreeRewardShortCooldown = 5 * 60;
    public int TotalFreeChestPerDay = 6;
    [Range(0, 100)]
    public float FreeRewardFireflyRate = 10f;
}

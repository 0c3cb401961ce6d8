/*
 * Local push notification kinds: reward notices, plus inactivity after two, three or seven days.
 */
using System;
using UnityEngine;

[Serializable]
public enum LocalPushNotificationType
{
    FREE_REWARD,
    DAILY_REWARD,
    IV_REWARD,
    INACTIVE_2DAY,
    INACTIVE_3DAY,
    INACTIVE_7DAY
}

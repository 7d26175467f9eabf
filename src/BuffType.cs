/*
 * Lists buff kinds with explicit integers from 0 to 23, so each stored value stays fixed even if
 * members are reordered; None is 0, which is also the default for an unset field.
 */
using UnityEngine;


public enum BuffType
{
    None = 0,

    Buff_Summon = 1,

    Buff_PassThrough = 2,

    Buff_SuperArmor = 3,

    Buff_Rush = 4,

    Buff_SlowDown = 5,

    Buff_ImmediatelyDie = 6,

    Buff_Dizzy = 7,

    Buff_FinalDamageChange = 8,

    Buff_Freeze = 9,

    Buff_AntiFreeze = 10,

    Buff_FinalDamageChange_Distance = 11,

    Buff_FinalDamageChange_Time = 12,

    Buff_AutoCure = 13,

    Buff_FirstAttackAward = 14,

    Buff_PassThrough_Temp = 15,

    Buff_Recover = 16,

    Buff_AntiFreeze_Temp = 17,

    Buff_AntiDizzy = 18,

    Buff_Invincible = 19,

    Buff_InfiniteDefence = 20,

    Buff_InfiniteHP = 21,

    Buff_AntiStiff = 22,

    Buff_Summon2 = 23,

}

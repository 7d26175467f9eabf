/*
 * Declares enums that describe attacks: kinds of response value, offset space, target count, which
 * teams are hit and which target layers are reached.
 */
using System;
using UnityEngine;
using ZendaRa.StrategyGameKit;

public enum ActionResponseType
{
    String,
    String2,
    Strings,
    Int,
    Ints,
    Float,
    Floats,
    Boolean,
    Vector2,
    Vector2s,
    Vector3,
    Vector3s,
    Object,
    Object2,
    Objects
}

/// <summary>
/// 偏移方式：World和Local，世界位置和本地
/// </summary>
public enum OffsetType
{
    World,
    Local
}

public enum AttackCountType
{
    Range,
    One,
    /// <summary>
    /// An alias for Range with the same value, 0, so the two compare equal.
    /// </summary>
    AttackCount_AllMonster = Range
}
/// <summary>
/// The bit values combine with OR, so ToSelf | ToAllTeammate gives 3.
/// </summary>
[Flags]
public enum AttackTeamType
{
    ToSelf = 1 << 0,
    ToAllTeammate = 1 << 1,
    ToAllOpponent = 1 << 2,
}
/// <summary>
/// 攻击类型
/// </summary>
public enum AttackType
{     
    NormalAttack,
    Skill,
    PassiveAttack,
    GroundSlideable,
    GroundNoSlideable,
    GroundAndSkyNoSlideable
}

/// <summary>
/// ToGround | ToSky gives 3, and adding ToBuilding gives 7.
/// </summary>
[Flags]
public enum AttackTargetType
{
    ToGround = 1 << 0,
    ToSky = 1 << 1,
    ToBuilding = 1 << 2,
  
}

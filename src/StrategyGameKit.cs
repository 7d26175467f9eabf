/*
 * Declares contracts for characters: an interface that exposes an array of movements, a settable
 * property for each named movement kind and an attacks object; an interface that creates
 * damage-box effects; an interface of character events; and an enum of death kinds. Implementers
 * of the movement interface must supply a getter and a setter for every member. The event handlers
 * all use the sender-first delegates and pass zero, one or two extra arguments.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ZendaRa.StrategyGameKit;

public interface IMovement
{
    Movement[] movements//移动 
    {
        get;
        set;
    }
    BlastUpMovement BlastUpMovement//被攻击后的移动
    {
        get;
        set;
    }
    StandUpMovement StandUpMovement
    {
        get;
        set;
    }
    Freezemovement Freezemovement
    {
        get;
        set;
    }
    DizzyMovement DizzyMovement
    {
        get;
        set;
    }
    GroundMovement GroundMovement//地面移动
    {
        get;
        set;
    }
    IdleMovement IdleMovement//待机
    {
        get;
        set;
    }
    DamageMovement DamageMovement
    {
        get;
        set;
    }
    DeathMovement DeathMovement
    {
        get;
        set;
    }
    DodgeMovement DodgeMovement
    {
        get;
        set;
    }
    RollingMovement RollingMovement
    {
        get;
        set;
    }
    JumpMovement JumpMovement
    {
        get;
        set;
    }
    PoseMovement PoseMovement
    {
        get;
        set;
    }
    Attacks_Customized Attacks
    {
        get;
        set;
    }
    StruggleMovement StruggleMovement
    {
        get;
        set;
    }
}
/// <summary>
/// Implementers receive the damage-box data together with the character and the per-box info.
/// </summary>
public interface ISpecialEffectSelector
{
    /// <summary>
    /// 创建执行伤害的盒子
    /// </summary>
    /// <param name="damageBoxData"></param>
    void CreateDamageBoxEffect(DamageBoxData damageBoxData, Character character, DamageBoxInfo damageBoxInfo);
}
/// <summary>
/// ChangeHPEvent passes a float, and DamagedEvent passes a DamageInfo and a Vector2;
/// ChangeAnimationState, HitEvent and TimeScaleChangeEvent pass one argument, and the rest pass
/// only the sender.
/// </summary>
public interface ICharacterEvent
{
    event EventHandlerEx<float> ChangeHPEvent;
    event EventHandlerEx<AnimationEventArgs> ChangeAnimationState;
    event EventHandlerEx ChangeMovement;
    event EventHandlerEx SwitchFaceDireciton;
    event EventHandlerEx<HitEventArgs> HitEvent;
    event EventHandlerEx<DamageInfo, Vector2> DamagedEvent;
    event EventHandlerEx DeadEvent;
    event EventHandlerEx BornEvent;
    event EventHandlerEx<TimeScaleChangeEventArgs> TimeScaleChangeEvent;
    event EventHandlerEx TranslateEvent;
    event EventHandlerEx FinishAttackEvent;
}
/// <summary>
/// 表示死亡类型的枚举类
/// </summary>
public enum DeathType
{
    /// <summary>
    /// 动画--力攻击物理
    /// </summary>
    PhysicalMixAnimation,
    /// <summary>
    /// 动画
    /// </summary>
    PureAnimation,
    /// <summary>
    /// 攻击物理
    /// </summary>
    PurePhysical
}

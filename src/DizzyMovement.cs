/*
 * Stun state: it plays IDLE0, does not move the character, and its DoMove always returns true.
 * ForceMaintainControl returns true while the character carries Buff_Dizzy and false once the buff
 * is gone; GainingControl does nothing and LosingControl returns false.
 */
using UnityEngine;
using ZendaRa.StrategyGameKit;
using DG.Tweening;

/// <summary>
/// Movement机制，角色上通过Movement发起各种移动需求
/// </summary>
public class DizzyMovement : Movement
{
    public DizzyMovement()
    {

    }

    public override void Reset()
    {
        base.Reset();
    }

    public override Movement Init(Character character)
    {
        return base.Init(character);
    }

    public override void GainingControl()
    {
    }

    public override bool LosingControl()
    {
        return false;
    }

    public override ZendaRa.StrategyGameKit.AnimationState AnimationState
    {
        get
        {
            return ZendaRa.StrategyGameKit.AnimationState.IDLE0;
        }
    }

    public override bool ForceMaintainControl()
    {

        return character.ContainsBuff(BuffType.Buff_Dizzy);
    }

    public override bool DoMove()
    {
        return true;
    }
}

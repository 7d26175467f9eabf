/*
 * Freeze state: it keeps the base animation and does not move the character, and
 * ForceMaintainControl returns true while the character carries Buff_Freeze and false once it is
 * gone; GainingControl does nothing and LosingControl returns false.
 */
using UnityEngine;
using DG.Tweening;
using ZendaRa.StrategyGameKit;

/// <summary>
/// Movement机制，角色上通过Movement发起各种移动需求
/// </summary>
public class Freezemovement : Movement
{


    public Freezemovement()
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
    public override bool DoMove()
    {
        return true;
    }

    public override bool ForceMaintainControl()
    {
        return character.ContainsBuff(BuffType.Buff_Freeze);
    }



}

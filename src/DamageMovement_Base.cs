/*
 * Hit reaction that always shows HIT0 and, on its first DoMove, names IdleMovement as the
 * character's next movement, so the hit state lasts only until the character acts on NextMovement.
 * Its other overrides pass straight through to DamageMovement.
 */
using UnityEngine;
using ZendaRa.StrategyGameKit;

/// <summary>
///     Movement机制，角色上通过Movement发起各种移动需求
/// </summary>
public class DamageMovement_Base : DamageMovement
{
    private float holdTime;

    public DamageMovement_Base()
    {
    }

    public override ZendaRa.StrategyGameKit.AnimationState AnimationState
    {
        get
        {
            return ZendaRa.StrategyGameKit.AnimationState.HIT0;
        }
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
        base.GainingControl();
    }

    public override bool LosingControl()
    {
        return base.LosingControl(); 
    }

    public override bool DoMove()
    {
        character.NextMovement = character.IdleMovement;
        return base.DoMove();
    }
}

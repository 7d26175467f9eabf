/*
 * Player hit reaction: on gaining control with a DamageInfo it rolls HIT0 or HIT1 with even odds
 * and sets a fixed 0.34-second hold, and DoMove counts that hold down by frame time before asking
 * for IdleMovement.
 */
using UnityEngine;

/// <summary>
///     Movement机制，角色上通过Movement发起各种移动需求
/// </summary>
public class DamageMovement_Player : ZendaRa.StrategyGameKit.DamageMovement
{
    private float holdTime;

    private float ran;

    public DamageMovement_Player()
    {
    }

    public override ZendaRa.StrategyGameKit.AnimationState AnimationState
    {
        get
        {

            if (ran < 0.5f)
                return ZendaRa.StrategyGameKit.AnimationState.HIT0;
            else
                return ZendaRa.StrategyGameKit.AnimationState.HIT1;

        }
    }

    public override void Reset()
    {
        base.Reset();
    }

    public override ZendaRa.StrategyGameKit.Movement Init(ZendaRa.StrategyGameKit.Character character)
    {
        return base.Init(character);
    }

    public override void GainingControl()
    {
        base.GainingControl();
        // Without DamageInfo, ran and holdTime keep their previous values.
        if (DamageInfo != null)
        {
            ran = Random.Range(0f, 1f);
            holdTime = 0.34f;
        }
    }

    public override bool LosingControl()
    {
        return base.LosingControl();
    }

    public override bool DoMove()
    {
        // At 60 fps, 0.34 s falls below zero on the 21st frame (0.34 - 21/60 = -0.01).
        holdTime -= Time.deltaTime;
        if (holdTime < 0)
            character.NextMovement = character.IdleMovement;
        
        return base.DoMove();
    }
}

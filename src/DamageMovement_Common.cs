/*
 * Hit reaction that picks HIT0 or HIT1 at random and holds it for the duration stored on the
 * damage box that landed the hit, then asks for IdleMovement. GainingControl, or
 * RepeatGainingControl for a fresh hit while already in this state, sets the hold time and rolls
 * the animation; DoMove counts the time down each frame.
 */
using UnityEngine;

/// <summary>
///     Movement机制，角色上通过Movement发起各种移动需求
/// </summary>
public class DamageMovement_Common : ZendaRa.StrategyGameKit.DamageMovement
{
    /// <summary>
    /// Seconds left before returning to idle; when DamageInfo is null it keeps its previous value,
    /// which starts at 0.
    /// </summary>
    private float holdTime;

    /// <summary>
    /// Roll in 0..1; below 0.5 selects HIT0, otherwise HIT1, so each is picked about half the time.
    /// </summary>
    private float ran;

    public DamageMovement_Common()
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
        if (DamageInfo != null)
            holdTime = DamageInfo.DamageBox.DamageBoxData.targetHoldDuration;

        ran = Random.Range(0f, 1f);
    }

    public void RepeatGainingControl()
    {
        base.GainingControl();
        if (DamageInfo != null)
            holdTime = DamageInfo.DamageBox.DamageBoxData.targetHoldDuration;

        ran = Random.Range(0f, 1f);
    }

    public override bool LosingControl()
    {
        return base.LosingControl();
    }


    public override bool DoMove()
    {
        // Example: a 0.3 s hold at 60 fps drops below zero on about the 19th frame, and
        // IdleMovement is requested on every frame after that.
        holdTime -= Time.deltaTime;
        if (holdTime < 0)
            character.NextMovement = character.IdleMovement;
        return base.DoMove();
    }
}

/*
 * Ground movement for a monster driven by AI_Mx100: its warning flag and the skeleton's lost-leg
 * flag pick both the animation and the walking speed, and the horizontal input axis gives the
 * direction. Init must find AI_Mx100 on the same object, since AnimationState and DoMove read it.
 * GainingControl restarts a timer that wraps around the length of the walk0 clip.
 */
using ZendaRa;
using ZendaRa.StrategyGameKit;
using UnityEngine;

/// <summary>
/// Movement机制，角色上通过Movement发起各种移动需求
/// </summary>
public class GroundMovement_Mx100 : ZendaRa.StrategyGameKit.GroundMovement
{
    AI_Mx100 ai_Mx100;
    CurveHelper curveHelper;
    float timePointer;
    float animLength;
    public GroundMovement_Mx100()
    {

    }

    public override ZendaRa.StrategyGameKit.AnimationState AnimationState
    {
        get
        {
            // A warning monster with a lost leg plays climb0, one in warning otherwise plays run0,
            // and a calm one plays walk0.
            if (this.ai_Mx100.IsWarning)
            {
                if (character.SkeletonController.LegLosed)
                    return ZendaRa.StrategyGameKit.AnimationState.climb0;
                else
                    return ZendaRa.StrategyGameKit.AnimationState.run0;
            }
            else
                return ZendaRa.StrategyGameKit.AnimationState.walk0;
        }
    }

    public override void Reset()
    {
        base.Reset();
    }

    public override ZendaRa.StrategyGameKit.Movement Init(ZendaRa.StrategyGameKit.Character character)
    {
        this.ai_Mx100 = GetComponent<AI_Mx100>();
        curveHelper = GetComponentInChildren<CurveHelper>();
        return base.Init(character);
    }

    public override void GainingControl()
    {
        base.GainingControl();
        timePointer = 0f;
        animLength = ((MonsterAnimationBridge)this.character.AnimationBridge).animator.GetClipLength("walk0");
    }

    public override bool LosingControl()
    {
        return base.LosingControl();
    }


    public override bool DoMove()
    {
        // Example: a clip length of 1.0, a pointer of 0.98 and a 0.05 s frame give 1.03, which
        // wraps to 0.05.
        timePointer += Time.deltaTime;
        if (timePointer > animLength)
            timePointer = Time.deltaTime;
        // Each step is speed times axis times frame time; example: speedforward 2, axis -1 and
        // 0.02 s give -0.04. A legless monster in warning stands still while the main player is in
        // attack range.
        if (ai_Mx100.IsWarning)
        {
            if (character.SkeletonController.LegLosed)
            {
                if(!ai_Mx100.mainPlayerInAttackRange)
                    character.Translate(character.CharacterData.monsterData.speedwalk * character.Input.Axis.x * Time.deltaTime, 0.0f);
            }
            else
                character.Translate(character.CharacterData.monsterData.speedwarning * character.Input.Axis.x * Time.deltaTime, 0.0f);
        }
        else
        {
            character.Translate(character.CharacterData.monsterData.speedforward * character.Input.Axis.x * Time.deltaTime, 0.0f);
        }
        // An axis of exactly 0 keeps the current facing.
        if (character.Input.Axis.x > 0.0f)
            character.SwitchDirection(1);
        else if (character.Input.Axis.x < 0.0f)
        {
            character.SwitchDirection(-1);
        }
        return base.DoMove();
    }
}

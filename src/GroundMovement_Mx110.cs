/*
 * Mx100 ground movement with the same speeds and turning, except that the animation is always
 * walk0, whatever the warning or leg state.
 */
using ZendaRa;
using ZendaRa.StrategyGameKit;
using UnityEngine;

/// <summary>
/// Movement机制，角色上通过Movement发起各种移动需求
/// </summary>
public class GroundMovement_Mx110 : GroundMovement_Mx100
{
    public GroundMovement_Mx110()
    {
    }

    public override ZendaRa.StrategyGameKit.AnimationState AnimationState
    {
        get
        {
            return ZendaRa.StrategyGameKit.AnimationState.walk0;
        }
    }



}

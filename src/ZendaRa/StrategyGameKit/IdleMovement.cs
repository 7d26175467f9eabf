/*
 * Base idle state: the animation is IDLE0 when IdleType is 0 and IDLE1 for any other value. It
 * does not move the character, GainingControl does nothing and skips the base call, and
 * LosingControl returns false; subclasses such as IdleMovement_Common and IdleMovement_Player
 * replace the animation choice.
 */
using UnityEngine;
using Spine.Unity;
using ZendaRa;

namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// Movement机制，角色上通过Movement发起各种移动需求
    /// </summary>
    public class IdleMovement : Movement
    {

        [HideInInspector]
        public int IdleType;

        public IdleMovement()
        {
            
        }
        public override AnimationState AnimationState
        {
            get
            {
                if (IdleType == 0)
                {
                    return AnimationState.IDLE0;
                }
                else
                {
					return AnimationState.IDLE1;
                }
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

        }

        public override bool LosingControl()
        {
            return false;
        }

        public override bool DoMove()
        {
            return true;
        }

    }

}

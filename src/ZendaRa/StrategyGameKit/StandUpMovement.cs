/*
 * Base stand-up state that only shows FLY0: GainingControl does nothing, LosingControl returns
 * false, and DoMove returns true without moving the character; StandUpMovement_Common overrides
 * the movement and timing and asks this base for its animation.
 */
using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// Movement机制，角色上通过Movement发起各种移动需求
    /// </summary>
    public class StandUpMovement : Movement
    {

        public StandUpMovement()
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

        public override AnimationState AnimationState
        {
            get
            {
                return AnimationState.FLY0;
            }
        }


        public override bool DoMove()
        {
            return true;
        }
    }

}

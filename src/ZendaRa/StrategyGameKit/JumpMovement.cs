/*
 * Jump state that only shows IDLE0: GainingControl does nothing and skips the base call,
 * LosingControl returns false, and DoMove returns true without moving the character.
 */
using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// Movement机制，角色上通过Movement发起各种移动需求
    /// </summary>
    public class JumpMovement : Movement
    {

        public JumpMovement()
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
                return AnimationState.IDLE0;
            }
        }

        public override bool DoMove()
        {
            return true;
        }
    }

}

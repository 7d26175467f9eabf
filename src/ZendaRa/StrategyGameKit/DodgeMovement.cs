/*
 * Base dodge movement: it keeps the animation of Movement, forwards Reset, Init and GainingControl
 * to the base, returns false from LosingControl, and returns true from DoMove without moving the
 * character; DodgeMovement_Common overrides these to roll and perform the actual dodge.
 */
using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// Movement机制，角色上通过Movement发起各种移动需求
    /// </summary>
    public class DodgeMovement : Movement
    {

        public DodgeMovement()
        {

        }

        public override AnimationState AnimationState
        {
            get
            {
                return base.AnimationState;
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
            return false;
        } 
        
        public override bool DoMove()
        {
            return true;
        }
    }

}

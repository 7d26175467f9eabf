/*
 * Player idle whose animation is "idle" followed by the id of the current attack, parsed into an
 * AnimationState; every other override forwards to IdleMovement.
 */
using UnityEngine;
using ZendaRa;
using System;

namespace ZendaRa.StrategyGameKit
{
    public class IdleMovement_Player : IdleMovement
    {

        public IdleMovement_Player()
        {
            
        }

        public override AnimationState AnimationState
        {
            get
            {
                // Enum.Parse throws when AnimationState has no member with that name, so each
                // attack id needs a matching idle state.
                return (AnimationState)Enum.Parse(typeof(AnimationState), "idle" + character.Attacks.AttackList[character.Attacks.CurrentAttack].attackData.Id);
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

        /// <summary>
        /// Runs by name through Invoke; once the ShootController exists it aims and cancels any
        /// further pending calls of this method, so a repeating call stops after its first success.
        /// </summary>
        private void AimTarget()
        {
            if (((Player)character).ShootController != null)
            {
                ((Player)character).ShootController.AimTarget();
                CancelInvoke("AimTarget");
            }
                
        }

        public override bool LosingControl()
        {
            return base.LosingControl();
        }

        public override bool DoMove()
        {
            return base.DoMove();
        }

    }
}

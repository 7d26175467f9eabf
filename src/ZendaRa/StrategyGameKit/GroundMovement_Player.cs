/*
 * Player walking: the horizontal input moves the character, and the pace and animation depend on
 * whether the input points along the facing or against it. Moving along the facing uses the
 * forward speed and a walk clip; moving against it uses the back speed and a back clip without
 * turning, so the player backs away while still facing the same way. Each frame's step is also
 * added to the shooter's aim point.
 */
using UnityEngine;
using System;

namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// Movement机制，角色上通过Movement发起各种移动需求
    /// </summary>
    public class GroundMovement_Player : GroundMovement
    {

        /// <summary>
        /// Found on the same GameObject in Init; AnimationState and DoMove read its HorizontalAxis.
        /// </summary>
        private PlayerInput playerInput;
        private float speed_forward;
        private float speed_back;
        /// <summary>
        /// This frame's horizontal step; reset to 0 at the start of each DoMove.
        /// </summary>
        private float x;

        public GroundMovement_Player()
        {

        }

        public override AnimationState AnimationState
        {
            get
            {
                // The clip name is "walk" or "back" plus the current attack's id, parsed with
                // Enum.Parse, which throws if AnimationState has no member of that name. With no
                // input the else branch runs, giving back while facing 1 and walk while facing -1.
                if (playerInput.HorizontalAxis > 0f)
                {
                    if (character.FacingDirection == 1)
                    {
                        return (AnimationState)Enum.Parse(typeof(AnimationState), "walk" + character.Attacks.AttackList[character.Attacks.CurrentAttack].attackData.Id);
                    }
                    else{
                        return (AnimationState)Enum.Parse(typeof(AnimationState), "back" + character.Attacks.AttackList[character.Attacks.CurrentAttack].attackData.Id);
                    }
                }
                else
                {
                    if (character.FacingDirection == 1)
                    {
                        return (AnimationState)Enum.Parse(typeof(AnimationState), "back" + character.Attacks.AttackList[character.Attacks.CurrentAttack].attackData.Id);
                    }
                    else
                    {
                        return (AnimationState)Enum.Parse(typeof(AnimationState), "walk" + character.Attacks.AttackList[character.Attacks.CurrentAttack].attackData.Id);
                    }
                }
            }
        }

        public override void Reset()
        {
            base.Reset();
        }

        public override Movement Init(Character character)
        {
            playerInput = GetComponent<PlayerInput>();
            // Both speeds come from the global data entries keyed "8" and "9".
            speed_forward = GameData.Instance.globalDataDictionary["8"].value;
            speed_back = GameData.Instance.globalDataDictionary["9"].value;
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
            x = 0f;
            if (playerInput.HorizontalAxis > 0f)
            {
                if (character.FacingDirection == 1)
                {
                    x = Time.deltaTime * speed_forward * playerInput.HorizontalAxis;
                    character.Translate(x, 0f);
                    character.SwitchDirection(1);
                }
                else
                {
                    // Input against the facing uses speed_back and does not turn; example: facing
                    // -1, axis 0.5, speed_back 3 and a 0.02 s frame move 0.03 in x.
                    x = Time.deltaTime * speed_back * playerInput.HorizontalAxis;
                    character.Translate(x, 0f);
                }
            }
            else if (playerInput.HorizontalAxis < 0f)
            {
                if (character.FacingDirection == 1)
                {
                    x = Time.deltaTime * speed_back * playerInput.HorizontalAxis;
                    character.Translate(x, 0f);
                }
                else
                {
                    x = Time.deltaTime * speed_forward * playerInput.HorizontalAxis;
                    character.Translate(x, 0f);
                    character.SwitchDirection(-1);
                }
            }

            // The cast assumes this movement is only attached to a Player.
            Player player = (Player)character;
            // The aim point moves with this frame's step, and stays put with no input.
            player.ShootController.AimPoint += new Vector3(x, 0.0f, 0.0f);
            return base.DoMove();
        }
    }

}

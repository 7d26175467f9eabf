/*
 * Player death that keeps the DeathMovement_Common handling but shows idle1 when its own
 * killerFaceDirection is 1 and idle0 otherwise, parsing the state by name.
 */
using UnityEngine;
using System;

namespace ZendaRa.StrategyGameKit{
    /// <summary>
    /// Movement机制，角色上通过Movement发起各种移动需求
    /// </summary>
    public class DeathMovement_Player : DeathMovement_Common
    {

        private int killerFaceDirection;

        public DeathMovement_Player()
        {

        }

        public override AnimationState AnimationState
        {
            get
            {
                if (killerFaceDirection == 1)
                    return (AnimationState)Enum.Parse(typeof(AnimationState), "idle1");
                else
                    return (AnimationState)Enum.Parse(typeof(AnimationState), "idle0");
            }
        }

    }
}

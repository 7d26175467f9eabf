/*
 * AI dodge: the dodge distance range and direction come from the AI data entry named by the npc's
 * aiId, and a character whose aiId is "-1" cannot dodge at all. Each time control is gained, a
 * random angle and distance are rolled and a coroutine waits long enough to cover that distance
 * before asking for IdleMovement; meanwhile DoMove steps the character along the rolled angle.
 */
using System.Collections;
using ZendaRa;
using ZendaRa.StrategyGameKit;
using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Movement机制，角色上通过Movement发起各种移动需求
/// </summary>
public class DodgeMovement_Common : ZendaRa.StrategyGameKit.DodgeMovement
{
        private bool forwardDodge;
        private float dodgeDistance;
        private float dodgeDistance_min;
        private float dodgeDistance_max;
        Dictionary<string, AIData> aiDictionary;
        /// <summary>
        /// Dodge angle in degrees, from -90 to 90; its cosine is never negative, so the facing and
        /// forwardDodge alone decide the sign of the x step.
        /// </summary>
        private float theta;
        /// <summary>
        /// Set when aiId is "-1"; GainingControl then starts nothing and DoMove only returns true.
        /// </summary>
        private bool cantDodge;
        private float speed;
        public DodgeMovement_Common()
        {

        }

        public override ZendaRa.StrategyGameKit.AnimationState AnimationState
        {
            get
            {

                if (forwardDodge)
                    return ZendaRa.StrategyGameKit.AnimationState.walk0;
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
            cantDodge = false;
            if (!character.CharacterData.npcData.aiId.Equals("-1"))
            {
                aiDictionary = GameData.Instance.aIDataDictionary;
                dodgeDistance_min = aiDictionary[character.CharacterData.npcData.aiId].dodgeDistancemin;
                dodgeDistance_max = aiDictionary[character.CharacterData.npcData.aiId].dodgeDistancemax;
                forwardDodge = aiDictionary[character.CharacterData.npcData.aiId].forward;
            }
            else
            {
                cantDodge = true;
            }
            return base.Init(character);
        }

        public override void GainingControl()
        {
            if (cantDodge)
                return;
            theta = Random.Range(-90f, 90f);

            dodgeDistance = Random.Range(dodgeDistance_min, dodgeDistance_max);
            StartCoroutine(WaitForDodgeOver());
        }

        public override bool LosingControl()
        {
            return false;
        }

        public override bool ForceMaintainControl()
        {
            return false;
        }
        public override bool DoMove()
        {
            if (cantDodge)
                return true;
            speed = character.CharacterData.speedback * Time.deltaTime;
            // Backward dodges move against the facing and forward ones along it: facing -1
            // backward gives +x, facing 1 backward gives -x. Example: theta 30 with a step of 0.1
            // moves 0.087 in x and 0.05 in y.
            if (character.FacingDirection == -1)
            {
                if (!forwardDodge)
                {
                    character.Translate(speed * Mathf.Cos(theta * Mathf.PI / 180), speed * Mathf.Sin(theta * Mathf.PI / 180));
                }
                else
                    character.Translate(-speed * Mathf.Cos(theta * Mathf.PI / 180), speed * Mathf.Sin(theta * Mathf.PI / 180));
            }
            if (character.FacingDirection == 1)
            {
                if (!forwardDodge)
                {
                    character.Translate(-speed * Mathf.Cos(theta * Mathf.PI / 180), speed * Mathf.Sin(theta * Mathf.PI / 180));
                }
                else
                    character.Translate(speed * Mathf.Cos(theta * Mathf.PI / 180), speed * Mathf.Sin(theta * Mathf.PI / 180));
            }
            return true;
        }

    IEnumerator WaitForDodgeOver(){
        // The wait is the distance divided by the monster's speedback; example: distance 3 at
        // speedback 6 lasts 0.5 s.
        yield return Yielders.GetWaitForSeconds (dodgeDistance / character.CharacterData.monsterData.speedback);
        character.NextMovement = character.IdleMovement;
    }
}

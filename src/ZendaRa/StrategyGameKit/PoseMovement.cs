/*
 * Entrance pose that plays the born clip, drives the character along curve "1" for the clip's
 * length, and switches to IdleMovement through an Invoke once the clip time has passed.
 */
using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// Movement机制，角色上通过Movement发起各种移动需求
    /// </summary>
    public class PoseMovement : Movement
    {

        /// <summary>
        /// Length of the born clip; -1 means it has not been read yet, so the clip length is
        /// fetched once, on the first GainingControl.
        /// </summary>
        private float timeLength = -1f;

        private float currentTime;

        private CurveHelper curveHelper;

        public PoseMovement()
        {

        }

        public override AnimationState AnimationState
        {
            get
            {
                return AnimationState.born;
            }
        }

        public override void Reset()
        {
            base.Reset();
        }

        public override Movement Init(Character character)
        {
            curveHelper = GetComponentInChildren<CurveHelper>();
            return base.Init(character);
        }

        public override void GainingControl()
        {
            base.GainingControl();
            
            if (timeLength == -1f)
            {
                timeLength = AnimatorExt.GetClipLength( character.AnimationBridge.animator, "born" );
            }
            currentTime = 0f;
            Invoke("SwitchToIdle", timeLength);
        }

        private void SwitchToIdle()
        {
            character.NextMovement = character.IdleMovement;
        }

        public override bool LosingControl()
        {
            return base.LosingControl();
        }

        public override bool DoMove()
        {
            // Unscaled time advances the curve position, while the step is scaled by TimeScale and
            // signed by facing; example: with a 2 s clip, after 1 s the curve is sampled at 0.5.
            currentTime += Time.unscaledDeltaTime;
            character.Translate(character.FacingDirection * character.TimeScale * curveHelper.CurveDictionary["1"].GetValueAt(currentTime / timeLength), 0f);            
            return base.DoMove();
        }
    }

}

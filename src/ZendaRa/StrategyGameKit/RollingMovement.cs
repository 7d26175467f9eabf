/*
 * Player roll that lasts rollingAnimTime seconds: on gaining control it saves the gun IK pose,
 * puts the bone follower into Follow mode, and gives the player an invincibility buff of the same
 * length. DoMove moves the player along curve "0" and asks for IdleMovement when the time is up,
 * and LosingControl puts the gun IK pose back.
 */
using UnityEngine;
using ZendaRa;
using ZendaRa.StrategyGameKit;

namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// Movement机制，角色上通过Movement发起各种移动需求
    /// </summary>
    public class RollingMovement : Movement
    {
        private CurveHelper curveHelper;

        private Player player;

        private float timePointer;

        /// <summary>
        /// Public roll length, set to 0.40 s in Init; GainingControl copies it into the buff each
        /// time, so the invincibility matches it if it is changed later.
        /// </summary>
        public float rollingAnimTime;

        private BuffData buffData;

        private BuffInfo buffInfo;

        private Vector3 gunIKpos;

        private Quaternion gunIKrotation;

        public RollingMovement()
        {

        }

        public override void Reset()
        {
            base.Reset();
        }

        public override Movement Init(Character character)
        {
            player = GetComponent<Player>();
            curveHelper = GetComponentInChildren<CurveHelper>();
            rollingAnimTime = 0.40f;
            buffData = new BuffData();
            buffData.buffType = BuffType.Buff_Invincible;          
            buffData.duration = rollingAnimTime;//无敌时间与翻滚时间一致
            buffData.effectResourcePath = string.Empty;
            // One BuffInfo is built here and added again on every roll.
            buffInfo = new BuffInfo(buffData);
            return base.Init(character);
        }

        public override void GainingControl()
        {
            gunIKpos = player.ShootController.GunIK.localPosition;
            gunIKrotation = player.ShootController.GunIK.localRotation;
            timePointer = 0.0f;
            buffInfo.BuffData.duration = rollingAnimTime;
            player.SkeletonController.BoneFollowController.SwitchFollowMode(Spine.Unity.SkeletonUtilityBone.Mode.Follow, true);
            BuffSystem.GetInstance().AddSingleBuff(buffInfo, this.character, this.character); //仅加在自己身上
        }

        public override bool LosingControl()
        {
            player.ShootController.GunIK.localPosition = gunIKpos;
            player.ShootController.GunIK.localRotation = gunIKrotation;      
            return false;
        }

        public override AnimationState AnimationState
        {
            get
            {
                return AnimationState.before_rolling;
            }
        }

        public override bool DoMove()
        {
            if (player.FacingDirection == 1)
            {
                // The step is curve "0" at the elapsed fraction times YmapToValue, mirrored for
                // facing -1. The timer advances after the step, so the first frame samples 0; with
                // 0.15 s frames the samples are 0, 0.375 and 0.75, and idle is requested on the
                // third frame, when the timer reaches 0.45.
                player.Translate(curveHelper.CurveDictionary["0"].Curve.Evaluate(timePointer / rollingAnimTime) * curveHelper.CurveDictionary["0"].YmapToValue, 0.0f);
            }
            if (player.FacingDirection == -1)
            {
                player.Translate(-curveHelper.CurveDictionary["0"].Curve.Evaluate(timePointer / rollingAnimTime) * curveHelper.CurveDictionary["0"].YmapToValue, 0.0f);
            }
            timePointer += Time.deltaTime;
            if (timePointer > rollingAnimTime)
            {
                player.NextMovement = player.IdleMovement;
            }          
            return true;
        }
    }

}

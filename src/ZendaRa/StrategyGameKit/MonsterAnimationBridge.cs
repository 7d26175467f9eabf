/*
 * Forwards a character's animation state changes and time scale changes to its Spine skeleton
 * animations, its built-in Animator, or both, depending on which animationType flags are set. The
 * state enum name becomes the animation name, with ATTACK0 mapped to "attack0".
 */
using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    public class MonsterAnimationBridge : AnimationBridge 
    {
        private float realTimePass;
        private string animationName;

        protected override void Start()
        {
            base.Start();
            animator = GetComponent<Animator>();
        }

        protected override void AnimationStateChanged(object sender, AnimationEventArgs args)
        {
            this.args = args;
            string animationName = args.State.ToString();
            
            if (animationName.Equals("ATTACK0"))
            {
                animationName = "attack0";
            }
            this.animationName = animationName;



            if ((animationType & AnimationType.SkeletonAnimation_Spine) != 0)
            {
                for (int i = 0; i < skeletonAnimation.Length; i++)
                {
                    skeletonAnimation[i].loop = args.Loop;
                    skeletonAnimation[i].AnimationName = animationName;
                }

                switch (args.State)
                {
                    case AnimationState.ATTACK0:
                        realTimePass = 0f;
                        break;
                }
            }



            // On the Animator path, ATTACK0 cross-fades with a normalized transition of 0.2 times
            // the character's time scale, e.g. 0.1 at half speed, while every other state switches
            // instantly; the event's Loop flag is only applied on the Spine path.
            if ((animationType & AnimationType.Animator_Built_in) != 0)
            {
                switch (args.State)
                {
                    case AnimationState.ATTACK0:
                        realTimePass = 0f;
                        animator.CrossFade(animationName, 0.2f * character.TimeScale);//给攻击动作一个CrossFrade，（不给CrossFrade的话会打断正在跳跃的动作
                        break;

                    default:
                        animator.CrossFade(animationName, 0f);
                        break;
                }
            }
        }

        /// <summary>
        /// Keeps playback speed in step with the character by setting the Animator speed and each
        /// skeleton's timeScale to the character's TimeScale.
        /// </summary>
        protected override void OnTimeScaleChanged(object sender, TimeScaleChangeEventArgs e)
        {
            if ((animationType & AnimationType.Animator_Built_in) != 0)
            {
                animator.speed = character.TimeScale;
            }
            if ((animationType & AnimationType.SkeletonAnimation_Spine) != 0)
            {
                for (int i = 0; i < skeletonAnimation.Length; i++)
                {
                    skeletonAnimation[i].timeScale = character.TimeScale;
                }
            }
        }
    }
}

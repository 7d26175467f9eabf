/*
 * Looks up a clip by name in an Animator's controller and returns the length of the first match in
 * seconds, or 0 when the animator, its controller or the name is missing or no clip matches, so 0
 * cannot tell a zero-length clip from a miss.
 */
using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    public static  class AnimatorExt
    {
        public static float GetClipLength(this Animator animator, string clip)
        {
            if (null == animator || string.IsNullOrEmpty(clip) || null == animator.runtimeAnimatorController)
            {
                return 0f;
            }

           RuntimeAnimatorController ac = animator.runtimeAnimatorController;
            AnimationClip[] tAnimationClips = ac.animationClips;
            if (null == tAnimationClips || tAnimationClips.Length <= 0) return 0f;
            AnimationClip tAnimationClip;
            for (int tCounter = 0, tLen = tAnimationClips.Length; tCounter < tLen; tCounter++)
            {
                tAnimationClip = ac.animationClips[tCounter];
                if (null != tAnimationClip && tAnimationClip.name == clip)
                    return tAnimationClip.length;
            }
            return 0f;
        }
    }
}

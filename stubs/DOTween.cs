// Stand-in for DOTween (DG.Tweening): tweens that change values each frame in scaled time, and the DOTweenAnimation component.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public abstract class ABSAnimationComponent : MonoBehaviour
    {
        public abstract void DORestart(bool fromHere = false);
    }

    public enum DOTweenAnimationType
    {
        LocalMove,
        Move,
        Scale,
        Fade,
        ShakePosition,
        ShakeRotation
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        static readonly List<Tween> active = new List<Tween>();

        static Tween()
        {
            Engine.OnFrame += StepAll;
            Engine.OnReset += active.Clear;
        }

        internal Component target;
        internal Action<float> apply;
        internal TweenCallback onComplete;
        internal float duration;
        internal float elapsed;
        internal int loops = 1;
        internal int done;
        internal bool yoyo;
        internal bool paused;
        internal bool killed;

        internal void Start()
        {
            active.Add(this);
        }

        static void StepAll()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in active.ToArray())
            {
                if (t.killed || t.paused)
                {
                    continue;
                }
                if (t.target == null)
                {
                    t.killed = true;
                    continue;
                }
                t.Advance(dt);
            }
            active.RemoveAll(t => t.killed);
        }

        void Advance(float dt)
        {
            elapsed += dt;
            if (elapsed < 0f)
            {
                return;
            }
            float end = duration - 0.0001f;
            while (duration > 0f && elapsed >= end && (loops < 0 || done + 1 < loops))
            {
                elapsed -= duration;
                done++;
            }
            if (duration <= 0f || elapsed >= end)
            {
                Set(1f);
                killed = true;
                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }
            Set(elapsed / duration);
        }

        void Set(float t)
        {
            apply(yoyo && done % 2 == 1 ? 1f - t : t);
        }

        internal static int Pause(Component target)
        {
            int n = 0;
            foreach (Tween t in active)
            {
                if (t.target == target && !t.killed && !t.paused)
                {
                    t.paused = true;
                    n++;
                }
            }
            return n;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(Component target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            Start();
        }

        internal static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
        }

        // A shake that dies down to zero by the end (t = 1).
        internal static float Shake(float t, int vibrato, float phase)
        {
            return t >= 1f ? 0f : (1f - t) * (float)Math.Sin((t * vibrato + phase) * 2 * Math.PI);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>
        /// The ease is ignored and every tween in this stub runs linearly, while DOTween applies
        /// the given ease (OutQuad by default).
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored in this stub; DOTween rounds the values to whole numbers when it is
        /// true.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 s = target.localPosition;
            return new Tweener(target, duration, t => target.localPosition = Tweener.Lerp(s, endValue, t));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float s = target.localPosition.x;
            return new Tweener(target, duration, t =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(Tweener.Lerp(s, endValue, t), p.y, p.z);
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float s = target.localPosition.y;
            return new Tweener(target, duration, t =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, Tweener.Lerp(s, endValue, t), p.z);
            });
        }

        /// <summary>
        /// This stub ignores randomness and fadeOut and shakes only the z angle along one fixed
        /// sine, while DOTween shakes in random directions and keeps full strength when fadeOut is
        /// false.
        /// </summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Vector3 s = target.localRotation.eulerAngles;
            return new Tweener(target, duration, t => target.localRotation = Quaternion.Euler(s.x, s.y, s.z + strength * Tweener.Shake(t, vibrato, 0f)));
        }

        public static int DOPause(this Component target)
        {
            return Tween.Pause(target);
        }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Fade(target, endValue, duration);
        }

        internal static Tweener Fade(Graphic target, float endValue, float duration)
        {
            float s = target.color.a;
            return new Tweener(target, duration, t =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, Tweener.Lerp(s, endValue, t));
            });
        }
    }

    // Prefab fields: animationType, duration, delay, loops (-1 = endless), loopType, endValueV3 (end / shake strength),
    // endValueFloat (Fade), autoPlay, onCompleteCall (a method on this object's components called when it ends).
    public class DOTweenAnimation : ABSAnimationComponent
    {
        public DOTweenAnimationType animationType;
        public float duration = 1f;
        public float delay;
        public int loops = 1;
        public LoopType loopType;
        public Vector3 endValueV3;
        public float endValueFloat;
        public bool autoPlay = true;
        public string onCompleteCall;
        public UnityEvent onComplete = new UnityEvent();
        [NonSerialized] Tween tween;
        [NonSerialized] bool captured;
        [NonSerialized] Vector3 startV3;
        [NonSerialized] float startFloat;

        void Start()
        {
            if (autoPlay && tween == null)
            {
                DORestart();
            }
        }

        public override void DORestart(bool fromHere = false)
        {
            if (tween != null)
            {
                tween.killed = true;
            }
            Transform tr = transform;
            Graphic g = GetComponent<Graphic>();
            if (fromHere || !captured)
            {
                startV3 = animationType == DOTweenAnimationType.Move ? tr.position : animationType == DOTweenAnimationType.Scale ? tr.localScale : animationType == DOTweenAnimationType.ShakeRotation ? tr.localRotation.eulerAngles : tr.localPosition;
                startFloat = g != null ? g.color.a : 1f;
                captured = true;
            }
            Vector3 s = startV3;
            Vector3 e = endValueV3;
            switch (animationType)
            {
                case DOTweenAnimationType.Move:
                    tween = new Tweener(tr, duration, t => tr.position = Tweener.Lerp(s, e, t));
                    break;
                case DOTweenAnimationType.Scale:
                    tween = new Tweener(tr, duration, t => tr.localScale = Tweener.Lerp(s, e, t));
                    break;
                case DOTweenAnimationType.Fade:
                    Color c = g.color;
                    g.color = new Color(c.r, c.g, c.b, startFloat);
                    tween = ShortcutExtensions46.Fade(g, endValueFloat, duration);
                    break;
                case DOTweenAnimationType.ShakePosition:
                    tween = new Tweener(tr, duration, t => tr.localPosition = s + new Vector3(e.x * Tweener.Shake(t, 10, 0f), e.y * Tweener.Shake(t, 10, 0.25f), e.z * Tweener.Shake(t, 10, 0.5f)));
                    break;
                case DOTweenAnimationType.ShakeRotation:
                    tween = new Tweener(tr, duration, t => tr.localRotation = Quaternion.Euler(s + e * Tweener.Shake(t, 10, 0f)));
                    break;
                default:
                    tween = new Tweener(tr, duration, t => tr.localPosition = Tweener.Lerp(s, e, t));
                    break;
            }
            tween.apply(0f);
            tween.elapsed = -delay;
            tween.loops = loops;
            tween.yoyo = loopType == LoopType.Yoyo;
            tween.onComplete = Completed;
        }

        void Completed()
        {
            onComplete.Invoke();
            if (string.IsNullOrEmpty(onCompleteCall))
            {
                return;
            }
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                MethodInfo m = mb.GetType().GetMethod(onCompleteCall, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(mb, null);
                }
            }
        }
    }
}

// Stand-in for the Spine runtime (Spine, Spine.Unity): named animations timed from prefab-set durations, plain skins, bones and events.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        internal string name;
        public float duration;
    }

    public class TrackEntry
    {
        public Animation animation;
        internal bool loop;
        internal float time;
    }

    public class EventData
    {
        public string name;
    }

    public class Event
    {
        public EventData Data { get; internal set; }
    }

    public class Bone
    {
        internal string name;
    }

    public class Skeleton
    {
        internal string skin;
        readonly Dictionary<string, Bone> bones = new Dictionary<string, Bone>();

        /// <summary>
        /// Any name is stored as the skin here, unlike the Spine runtime, whose SetSkin by name
        /// throws when the skeleton data has no skin of that name.
        /// </summary>
        public void SetSkin(string skinName)
        {
            skin = skinName;
        }

        /// <summary>
        /// Does nothing in this stub, unlike the Spine runtime, which resets each slot's attachment
        /// and color to the setup pose.
        /// </summary>
        public void SetSlotsToSetupPose()
        {
        }

        /// <summary>
        /// Any name gives a bone here, made and cached on first ask, unlike the Spine runtime,
        /// which returns null for a bone the skeleton lacks.
        /// </summary>
        public Bone FindBone(string boneName)
        {
            Bone bone;
            if (!bones.TryGetValue(boneName, out bone))
            {
                bone = new Bone { name = boneName };
                bones[boneName] = bone;
            }
            return bone;
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        public event TrackEntryEventDelegate Event;

        TrackEntry current;

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex == 0 ? current : null;
        }

        /// <summary>
        /// Always reports true without posing any bone, unlike the Spine runtime, which applies the
        /// current tracks to the skeleton.
        /// </summary>
        public bool Apply(Skeleton skeleton)
        {
            return true;
        }

        internal void Play(string name, bool loop, float duration)
        {
            current = string.IsNullOrEmpty(name) ? null : new TrackEntry { animation = new Animation { name = name, duration = duration }, loop = loop };
        }

        // Advances track 0 and raises each event ("animation:event:time") whose time is passed.
        internal void Update(float delta, string[] events)
        {
            TrackEntry entry = current;
            if (entry == null || delta <= 0f)
            {
                return;
            }
            float t0 = entry.time;
            entry.time += delta;
            if (events == null || Event == null)
            {
                return;
            }
            foreach (string spec in events)
            {
                string[] p = spec.Split(':');
                if (p.Length == 3 && p[0] == entry.animation.name)
                {
                    float at = float.Parse(p[2], CultureInfo.InvariantCulture);
                    if (Passes(entry, at, t0) != Passes(entry, at, entry.time))
                    {
                        Event(entry, new Spine.Event { Data = new EventData { name = p[1] } });
                    }
                }
            }
        }

        static int Passes(TrackEntry entry, float at, float time)
        {
            float d = entry.animation.duration;
            if (time < at || at > d)
            {
                return 0;
            }
            return entry.loop && d > 0f ? (int)((time - at) / d) + 1 : 1;
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        public string initialSkinName;
        [NonSerialized] Skeleton m_Skeleton;

        public Skeleton skeleton
        {
            get { return m_Skeleton ?? (m_Skeleton = new Skeleton { skin = initialSkinName }); }
        }

        public Skeleton Skeleton
        {
            get { return skeleton; }
        }
    }

    // Prefab fields: AnimationName, loop, timeScale, durations=["run0:0.8",...] (else 1 s), events=["shoot0:Gun:0.1",...].
    public class SkeletonAnimation : SkeletonRenderer
    {
        public bool loop;
        public float timeScale = 1f;
        public string[] durations;
        public string[] events;
        [SerializeField] string _animationName;
        [NonSerialized] AnimationState m_State;

        public bool CharacterIsPooled { get; set; }

        public AnimationState state
        {
            get { return AnimationState; }
        }

        public AnimationState AnimationState
        {
            get
            {
                if (m_State == null)
                {
                    m_State = new AnimationState();
                    m_State.Play(_animationName, loop, Duration(_animationName));
                }
                return m_State;
            }
        }

        public string AnimationName
        {
            get { return _animationName; }
            set
            {
                TrackEntry entry = m_State == null ? null : m_State.GetCurrent(0);
                if (value == _animationName && (m_State == null || (entry != null && entry.loop == loop)))
                {
                    return;
                }
                _animationName = value;
                if (m_State != null)
                {
                    m_State.Play(value, loop, Duration(value));
                }
            }
        }

        float Duration(string name)
        {
            if (durations != null)
            {
                foreach (string spec in durations)
                {
                    int i = spec.LastIndexOf(':');
                    if (i > 0 && spec.Substring(0, i) == name)
                    {
                        return float.Parse(spec.Substring(i + 1), CultureInfo.InvariantCulture);
                    }
                }
            }
            return 1f;
        }

        void Update()
        {
            AnimationState.Update(Time.deltaTime * timeScale, events);
        }
    }

    public class SkeletonUtilityBone : MonoBehaviour
    {
        public enum Mode
        {
            Follow,
            Override
        }

        public Mode mode;
    }

    public static class SkeletonExtensions
    {
        // A bone's world position is that of the object named after it under the skeleton, else the skeleton's.
        public static Vector3 GetWorldPosition(this Bone bone, Transform spineGameObjectTransform)
        {
            Transform t = FindDeep(spineGameObjectTransform, bone.name);
            return (t != null ? t : spineGameObjectTransform).position;
        }

        static Transform FindDeep(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform c = parent.GetChild(i);
                Transform found = c.name == name ? c : FindDeep(c, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}

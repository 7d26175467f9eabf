// Stand-in for the Unity engine (UnityEngine): attributes, exceptions, Debug, assets, rendering/animation components, GUI.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class PropertyAttribute : Attribute
    {
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public sealed class SerializeField : Attribute
    {
    }

    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class UnassignedReferenceException : Exception
    {
        public UnassignedReferenceException(string message) : base(message) { }
    }

    public class Debug
    {
        /// <summary>
        /// Log drops the message in this stub, unlike Unity, which writes it to the console; only
        /// LogError prints anything, and it prints to standard error.
        /// </summary>
        public static void Log(object message) { }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public class ScriptableObject : Object
    {
    }

    public sealed class GUISkin : ScriptableObject
    {
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class Font : Object
    {
    }

    public class TextAsset : Object
    {
        internal string content = "";

        public string text { get { return content; } }
    }

    public class Motion : Object
    {
    }

    public sealed class AnimationClip : Motion
    {
        internal float seconds;

        public float length { get { return seconds; } }
    }

    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] clips = new AnimationClip[0];

        public AnimationClip[] animationClips { get { return clips; } }
    }

    // Keys are (time, value) pairs, linear between them and clamped at the ends; a prefab writes them as [t0,v0,t1,v1,...].
    [System.Serializable]
    public class AnimationCurve
    {
        internal float[] keys = new float[0];

        /// <summary>
        /// Unity's curves follow each key's tangents, while this stub joins keys with straight
        /// lines, so a curve eased in the editor gives different values here.
        /// </summary>
        public float Evaluate(float time)
        {
            int n = keys.Length / 2;
            if (n == 0) return 0;
            if (time <= keys[0]) return keys[1];
            for (int i = 1; i < n; i++)
            {
                float t0 = keys[2 * i - 2], t1 = keys[2 * i];
                if (time <= t1) return t1 == t0 ? keys[2 * i + 1] : Mathf.Lerp(keys[2 * i - 1], keys[2 * i + 1], (time - t0) / (t1 - t0));
            }
            return keys[2 * n - 1];
        }
    }

    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    if (go.destroyed || !go.activeInHierarchy || go.tag != "MainCamera") continue;
                    Camera c = go.GetComponent<Camera>();
                    if (!(c is null)) return c;
                }
                return null;
            }
        }
    }

    public sealed class Canvas : Behaviour
    {
    }

    public class Renderer : Component
    {
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
    }

    public class Animator : Behaviour
    {
        // The state last asked for with CrossFade.
        internal string state;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1;

        /// <summary>
        /// Only the state name is recorded, and normalizedTransitionDuration is ignored; Unity
        /// blends into the state over that time instead of switching at once.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { state = stateName; }
    }

    public struct UIVertex
    {
        public Vector3 position;
    }

    // Records what OnGUI draws into Engine.GuiDrawn; a button returns true once after Engine.PressGUI(its text).
    public class GUI
    {
        public static GUISkin skin { get; set; }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
        {
            return scrollPosition;
        }

        public static void EndScrollView() { }

        public static void Label(Rect position, string text) { Engine.GuiDrawn.Add("label: " + text); }

        public static bool Button(Rect position, string text)
        {
            Engine.GuiDrawn.Add("button: " + text);
            return Engine.guiPresses.Remove(text);
        }
    }
}

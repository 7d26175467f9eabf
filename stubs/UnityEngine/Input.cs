// Stand-in for the Unity engine (UnityEngine): Time, Input (set by the Engine driver) and Screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Time
    {
        internal static double now;
        static double real;
        static float delta;
        static float unscaled;
        static float scale = 1;
        static int frames;

        public static float deltaTime { get { return delta; } }
        public static float unscaledDeltaTime { get { return unscaled; } }
        public static float time { get { return (float)now; } }
        public static float realtimeSinceStartup { get { return (float)real; } }
        public static int frameCount { get { return frames; } }
        public static float timeScale { get { return scale; } set { scale = value; } }

        /// <summary>
        /// Each frame is a fixed 1/60 s before timeScale, and realtimeSinceStartup gains the same
        /// step, while Unity takes both from the wall clock.
        /// </summary>
        internal static void Advance()
        {
            frames++;
            unscaled = 1f / 60;
            delta = unscaled * scale;
            now += delta;
            real += 1.0 / 60;
        }

        internal static void Reset()
        {
            now = real = 0;
            delta = unscaled = 0;
            scale = 1;
            frames = 0;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public enum TouchPhase
    {
    }

    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
    }

    public sealed class Input
    {
        static bool held;
        static bool downQueued;
        static bool upQueued;
        static bool down;
        static bool up;
        static Vector2 pointer;
        internal static HashSet<KeyCode> keysQueued = new HashSet<KeyCode>();
        static HashSet<KeyCode> keys = new HashSet<KeyCode>();

        internal static void Down(Vector2 pos)
        {
            held = true;
            downQueued = true;
            pointer = pos;
        }

        internal static void Up()
        {
            held = false;
            upQueued = true;
        }

        // A UI click is a tap: pressed and released within the frame.
        internal static void Begin(bool tap)
        {
            down = downQueued || tap;
            up = upQueued || tap;
            downQueued = upQueued = false;
            keys = keysQueued;
            keysQueued = new HashSet<KeyCode>();
        }

        internal static void End()
        {
            down = up = false;
            keys.Clear();
        }

        internal static void Reset()
        {
            held = downQueued = upQueued = down = up = false;
            keysQueued.Clear();
            keys.Clear();
        }

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        /// <summary>
        /// Only button 0 is tracked here, while Unity also reports the other mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && (held || down); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static int touchCount { get { return held || down || up ? 1 : 0; } }
        public static Touch GetTouch(int index) { return new Touch { fingerId = 0, position = pointer }; }
    }

    public sealed class Screen
    {
        /// <summary>
        /// The size is fixed here, while Unity reports the actual screen.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }
}

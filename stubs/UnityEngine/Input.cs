// Stand-in for UnityEngine.Input: the mouse/touch state and keys fed by the host program's touch and drag commands.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition;
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static int touchCount => held[0] || up[0] ? 1 : 0;

        /// <summary>Host side: press or release a mouse button (or finger) at a screen position for the next frame.</summary>
        public static void Feed(Vector3 position, int button, bool? press)
        {
            mousePosition = position;
            if (press == true) { held[button] = true; down[button] = true; }
            if (press == false) { held[button] = false; up[button] = true; }
        }
        public static void SetKey(KeyCode key, bool pressed) { if (pressed) keys.Add(key); else keys.Remove(key); }
        /// <summary>Host side: clears the one-frame Down/Up flags after a frame ran.</summary>
        public static void EndFrame() { for (int i = 0; i < 3; i++) down[i] = up[i] = false; }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }
}

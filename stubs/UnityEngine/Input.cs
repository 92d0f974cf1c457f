// Stand-in for Unity's Input: the host sets the mouse (one finger), touches and keys for the
// coming frames; a button or key is "down" on the first frame it is held and "up" on the frame
// after it is released. The gyroscope reads zero.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
        public int tapCount;
        public float deltaTime;
    }

    public class Gyroscope
    {
        public bool enabled;
        public Vector3 rotationRate, rotationRateUnbiased, gravity = new Vector3(0, -1, 0), userAcceleration;
        public Quaternion attitude = Quaternion.identity;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<int> buttons = new HashSet<int>(), buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static readonly List<Touch> touchList = new List<Touch>();
        public static Vector3 mousePosition { get; private set; }
        public static Gyroscope gyro { get; } = new Gyroscope();
        /// <summary>
        /// Fixed at straight down with unit length; Unity reads the device accelerometer.
        /// </summary>
        public static Vector3 acceleration => new Vector3(0, -1, 0);
        public static bool multiTouchEnabled = true;
        public static bool anyKey => keys.Count > 0 || buttons.Count > 0;
        public static bool anyKeyDown => keysDown.Count > 0 || buttonsDown.Count > 0;
        public static int touchCount => touchList.Count;
        public static Touch[] touches => touchList.ToArray();
        public static Touch GetTouch(int index) => touchList[index];

        public static bool GetMouseButton(int button) => buttons.Contains(button);
        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => buttonsUp.Contains(button);
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        public static bool GetKey(string name) => GetKey(Parse(name));
        public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));
        public static bool GetKeyUp(string name) => GetKeyUp(Parse(name));
        /// <summary>
        /// Always 0 here; Unity returns the named axis's value and throws for an axis that is not
        /// set up.
        /// </summary>
        public static float GetAxis(string axis) => 0;
        /// <summary>
        /// A name that is not a KeyCode member maps to None, so the string overloads read false;
        /// Unity throws an ArgumentException for an unknown key name and accepts names such as
        /// "left shift" that do not parse here.
        /// </summary>
        static KeyCode Parse(string name) => Enum.TryParse(name, true, out KeyCode k) ? k : KeyCode.None;

        // The host's side.
        public static void MoveMouse(Vector2 position) => mousePosition = position;
        public static void PressMouse(int button) { if (buttons.Add(button)) buttonsDown.Add(button); }
        public static void ReleaseMouse(int button) { if (buttons.Remove(button)) buttonsUp.Add(button); }
        public static void PressKey(KeyCode key) { if (keys.Add(key)) keysDown.Add(key); }
        public static void ReleaseKey(KeyCode key) { if (keys.Remove(key)) keysUp.Add(key); }
        public static void SetTouches(IEnumerable<Touch> list) { touchList.Clear(); touchList.AddRange(list); }

        internal static void EndFrame()
        {
            buttonsDown.Clear(); buttonsUp.Clear(); keysDown.Clear(); keysUp.Clear();
            for (int i = 0; i < touchList.Count; i++)
            {
                var t = touchList[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) { touchList.RemoveAt(i--); continue; }
                if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; touchList[i] = t; }
            }
        }
        internal static void Reset()
        {
            buttons.Clear(); keys.Clear(); touchList.Clear(); EndFrame(); mousePosition = Vector3.zero;
        }
    }
}

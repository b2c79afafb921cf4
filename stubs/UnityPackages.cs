// Stand-ins for the Unity packages that src/ uses, which can't be had here: UnityEngine.UI (Button,
// Image), TextMeshPro (TMPro), the EventSystem, and the Input System's keyboard and mouse, which
// the example and the tests press (Press and Release are the stand-in's own).
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    public sealed class Button : Behaviour
    {
        public bool interactable = true;
    }

    public sealed class Image : Behaviour { }
}

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Center }
    public enum TextWrappingModes { NoWrap, Normal }

    public sealed class TMP_FontAsset : Object { }

    public sealed class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
        public TMP_FontAsset font;
        public Material fontSharedMaterial;
        public float fontSize = 36f, fontSizeMin, fontSizeMax;
        public TextAlignmentOptions alignment;
        public TextWrappingModes textWrappingMode;
        public bool enableAutoSizing, raycastTarget = true;

        public float alpha
        {
            get => color.a;
            set => color.a = value;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public sealed class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Space, Enter, Tab, Backquote,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl,
        LeftArrow, RightArrow, UpArrow, DownArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    }

    public sealed class ButtonControl
    {
        private int pressedFrame = -1;
        public bool isPressed { get; private set; }

        // True only in the frame after the press.
        public bool wasPressedThisFrame => isPressed && pressedFrame == Time.frameCount;

        public void Press()
        {
            isPressed = true;
            pressedFrame = Time.frameCount + 1;
        }

        public void Release() => isPressed = false;
    }

    public sealed class Vector2Control
    {
        public Vector2 value;
        public Vector2 ReadValue() => value;
    }

    public sealed class Keyboard
    {
        private readonly Dictionary<Key, ButtonControl> keys = new();
        /// <summary>
        /// Never null here, and the same holds for Mouse.current; in the Input System, current is
        /// null while no such device exists.
        /// </summary>
        public static Keyboard current { get; internal set; } = new();
        /// <summary>
        /// Key.None also gets a control here, where the Input System's indexer throws an
        /// out-of-range error for it.
        /// </summary>
        public ButtonControl this[Key key] => keys.TryGetValue(key, out ButtonControl c) ? c : keys[key] = new ButtonControl();
    }

    public sealed class Mouse
    {
        public static Mouse current { get; internal set; } = new();
        public ButtonControl leftButton { get; } = new();
        public ButtonControl rightButton { get; } = new();
        public Vector2Control position { get; } = new();
    }
}

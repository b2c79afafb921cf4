/*
 * Maps the plugin's configured KeyCode and the mouse onto the Input System's Keyboard and Mouse
 * devices, so the controller can poll them each frame. GetKeyDown and GetKey share TryMapKey to
 * turn a KeyCode into a Key, and every query reads as not pressed, or as a zero position, when its
 * device is absent.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace BingBongCommunication
{
    internal static class InputCompat
    {
        // Maps the configured KeyCode onto the Input System: keys whose names
        // differ are listed, the rest are parsed by name.
        internal static bool GetKeyDown(KeyCode keyCode) => Keyboard.current != null && TryMapKey(keyCode, out Key key) && Keyboard.current[key].wasPressedThisFrame;

        /// <summary>
        /// Unlike GetKeyDown, this stays true every frame the key is down, which is what keeps the
        /// wheel open; an unmappable KeyCode reads as never held.
        /// </summary>
        internal static bool GetKey(KeyCode keyCode) => Keyboard.current != null && TryMapKey(keyCode, out Key key) && Keyboard.current[key].isPressed;

        internal static bool LeftClickDown() => Mouse.current?.leftButton.wasPressedThisFrame ?? false;

        internal static bool RightClickDown() => Mouse.current?.rightButton.wasPressedThisFrame ?? false;

        /// <summary>
        /// With no mouse, this returns (0,0), the screen's bottom-left corner, rather than failing.
        /// </summary>
        internal static Vector2 MousePosition() => Mouse.current?.position.ReadValue() ?? default;

        private static bool TryMapKey(KeyCode keyCode, out Key key)
        {
            switch (keyCode)
            {
                // KeyCode names digits Alpha0 to Alpha9 while Key names them Digit0 to Digit9, so
                // a lookup by name would miss them.
                case KeyCode.Alpha0: key = Key.Digit0; return true;
                case KeyCode.Alpha1: key = Key.Digit1; return true;
                case KeyCode.Alpha2: key = Key.Digit2; return true;
                case KeyCode.Alpha3: key = Key.Digit3; return true;
                case KeyCode.Alpha4: key = Key.Digit4; return true;
                case KeyCode.Alpha5: key = Key.Digit5; return true;
                case KeyCode.Alpha6: key = Key.Digit6; return true;
                case KeyCode.Alpha7: key = Key.Digit7; return true;
                case KeyCode.Alpha8: key = Key.Digit8; return true;
                case KeyCode.Alpha9: key = Key.Digit9; return true;
                case KeyCode.LeftControl: key = Key.LeftCtrl; return true;
                case KeyCode.RightControl: key = Key.RightCtrl; return true;
                case KeyCode.LeftShift: key = Key.LeftShift; return true;
                case KeyCode.RightShift: key = Key.RightShift; return true;
                case KeyCode.LeftAlt: key = Key.LeftAlt; return true;
                case KeyCode.RightAlt: key = Key.RightAlt; return true;
                case KeyCode.Return: key = Key.Enter; return true;
                case KeyCode.BackQuote: key = Key.Backquote; return true;
                case KeyCode.Tab: key = Key.Tab; return true;
                case KeyCode.Space: key = Key.Space; return true;
                // Names shared by both enums, such as Escape, parse directly; the match is
                // case-sensitive, and a name that parses to Key.None also counts as unmapped.
                default: return Enum.TryParse(keyCode.ToString(), ignoreCase: false, out key) && key != Key.None; // letters, F-keys, arrows
            }
        }
    }
}

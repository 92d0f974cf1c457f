// Stand-ins for Unity's small utility classes: ColorUtility (HTML colour strings) and
// RectTransformUtility (screen points of world positions and of UI rects, with no camera for an
// overlay canvas).
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        /// <summary>"#RGB", "#RRGGBB", "#RRGGBBAA" (the # optional for hex) or a colour name.</summary>
        public static bool TryParseHtmlString(string html, out Color color)
        {
            color = Color.black;
            if (string.IsNullOrEmpty(html)) return false;
            switch (html.ToLowerInvariant())
            {
                case "red": color = Color.red; return true;
                case "green": color = Color.green; return true;
                case "blue": color = Color.blue; return true;
                case "white": color = Color.white; return true;
                case "black": color = Color.black; return true;
                case "yellow": color = Color.yellow; return true;
                case "gray": case "grey": color = Color.gray; return true;
            }
            if (html[0] != '#') return false;
            string hex = html.Substring(1);
            if (hex.Length == 3 || hex.Length == 4) { var sb = new System.Text.StringBuilder(); foreach (var c in hex) sb.Append(c).Append(c); hex = sb.ToString(); }
            if (hex.Length != 6 && hex.Length != 8) return false;
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v)) return false;
            if (hex.Length == 6) v = (v << 8) | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
        public static string ToHtmlStringRGB(Color c) { Color32 c32 = c; return $"{c32.r:X2}{c32.g:X2}{c32.b:X2}"; }
        public static string ToHtmlStringRGBA(Color c) { Color32 c32 = c; return $"{c32.r:X2}{c32.g:X2}{c32.b:X2}{c32.a:X2}"; }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        /// <summary>Whether the screen point falls in the rect (an overlay canvas's world space is the screen's).</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
        {
            var local = rect.InverseTransformPoint(cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, cam.nearClipPlane)));
            return rect.rect.Contains((Vector2)local);
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}

// Stand-in for Unity's ColorUtility: colours to and from HTML hex strings.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        /// <summary>
        /// Matches Unity, which converts each channel as Mathf.Round(Clamp01(c) * 255), so 0.5
        /// becomes 128 and 1.2 becomes 255.
        /// </summary>
        public static string ToHtmlStringRGB(Color color) => Hex(color.r) + Hex(color.g) + Hex(color.b);

        public static string ToHtmlStringRGBA(Color color) => ToHtmlStringRGB(color) + Hex(color.a);

        private static string Hex(float channel) => ((int)Math.Round(Mathf.Clamp01(channel) * 255f)).ToString("X2");

        /// <summary>Reads "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a few colour names.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default;
            if (string.IsNullOrEmpty(htmlString))
            {
                return false;
            }

            string s = htmlString;
            if (s[0] != '#')
            {
                // Only these eight names are recognised, in any letter case. Unity also accepts
                // names such as cyan, magenta, orange and purple, which make this stub return
                // false.
                switch (s.ToLowerInvariant())
                {
                    case "red": s = "#FF0000"; break;
                    case "green": s = "#008000"; break;
                    case "blue": s = "#0000FF"; break;
                    case "white": s = "#FFFFFF"; break;
                    case "black": s = "#000000"; break;
                    case "yellow": s = "#FFFF00"; break;
                    case "grey":
                    case "gray": s = "#808080"; break;
                    default: return false;
                }
            }

            s = s.Substring(1);
            if (s.Length == 3 || s.Length == 4)
            {
                string wide = "";
                foreach (char ch in s)
                {
                    wide += new string(ch, 2);
                }

                s = wide;
            }

            if ((s.Length != 6 && s.Length != 8) || !uint.TryParse(s, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint v))
            {
                return false;
            }

            if (s.Length == 6)
            {
                v = (v << 8) | 0xFF;
            }

            color = new Color((v >> 24) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }
}

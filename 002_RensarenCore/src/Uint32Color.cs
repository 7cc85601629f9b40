using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Rensaren.Core
{
    /// <summary>
    /// A colour written in a table cell as hex, "#RRGGBB" or "#RRGGBBAA" (the '#' may be left
    /// out), read into one 32-bit value 0xRRGGBBAA. Without alpha the colour is opaque.
    /// </summary>
    public static class Uint32Color
    {
        static readonly Regex colorRegex = new Regex(@"^#?([0-9A-Fa-f]{6}|[0-9A-Fa-f]{8})$", RegexOptions.Compiled);

        public static uint ComputeWithCheck(string _str)
        {
            var match = colorRegex.Match(_str ?? string.Empty);
            ExceptionCheck.Argument(match.Success, "<color=#FFDDDD>Color [{0}] 使用できない文字列です</color>", _str);

            var hex = match.Groups[1].Value;
            uint value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return (6 == hex.Length) ? ((value << 8) | 0xFFu) : value;
        }
    }
}

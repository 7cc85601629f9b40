using TMPro;
using UnityEngine;
using StringBuilder = System.Text.StringBuilder;
using System.Text;
using System.Diagnostics;

namespace Rensaren.Core
{
    /// <summary>
    /// A single shared buffer gathers on-screen debug text; the whole class does nothing unless
    /// RENSAREN_DEBUG_SCREENLOG is defined.
    /// </summary>
    public class ScreenLog : Singleton<ScreenLog>
    {
        StringBuilder m_sb = new StringBuilder(4096);
        public ScreenLog()
        {
            m_sb.Clear();
        }
        /// <summary>
        /// Both Puts overloads add a line to the buffer; color is RRGGBBAA, wrapped around the line
        /// as a rich-text tag.
        /// </summary>
        [Conditional("RENSAREN_DEBUG_SCREENLOG")]
        public static void Puts(string _format, params object[] _args)
        {
            _Puts(_format, _args);
        }
        [Conditional("RENSAREN_DEBUG_SCREENLOG")]
        public static void Puts(uint color,string _format, params object[] _args)
        {
            _Puts("<color=#" + color.ToString("X8") + ">" + _format + "</color>", _args);
        }

        [Conditional("RENSAREN_DEBUG_SCREENLOG")]
        public static void OutPutToUnityText(TMP_Text text)
        {
            if(text == null)
            {
                return;
            }
            // An empty buffer clears the text field and skips ToString.
            if( instance.m_sb.Length == 0)
            {
                text.text = "";
                return;
            }            
            text.text = instance.m_sb.ToString();
        }

        [Conditional("RENSAREN_DEBUG_SCREENLOG")]
        public static void Clear()
        {
            // Setting Length to 0 keeps the 4096 capacity for reuse.
            Singleton<ScreenLog>.instance.m_sb.Length = 0;
        }


        [Conditional("RENSAREN_DEBUG_SCREENLOG")]
        private static void _Puts(string _format, params object[] _args)
        {
            if(instance == null)
            {
                return;
            }
            string s = string.Format(_format, _args);
            instance.m_sb.AppendLine(s);
        }
    }
}

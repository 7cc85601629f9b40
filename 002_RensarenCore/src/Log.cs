/*
 * Writes debug messages to the Unity console, tagged with the caller's file name and line or, on
 * request, the full stack trace. Most entry points are Conditional. They forward to
 * _PutsColorCode, which wraps the text in a rich-text color tag, or to _Puts, which logs it plain.
 */
using System.Diagnostics;
using StackFrame = System.Diagnostics.StackFrame;
using Debug = UnityEngine.Debug;
using StackTraceUtility = UnityEngine.StackTraceUtility;
using System.IO;

namespace Rensaren.Core
{
	public class Log
	{
		/// <summary>
		/// Conditional methods are stripped at call sites unless RENSAREN_DEBUG_LOG is defined.
		/// </summary>
		[Conditional("RENSAREN_DEBUG_LOG")]
		public static void Puts(string format, bool fullCallStack = false)
		{
			_Puts(format, fullCallStack);
		}
		/// <summary>
		/// PutsR, PutsG, PutsB, PutsY and PutsW differ only in the fixed hex code they pass on.
		/// </summary>
		[Conditional("RENSAREN_DEBUG_LOG")]
		public static void PutsR(string format, bool fullCallStack = false)
		{
			_PutsColorCode("FF0000", format, fullCallStack);
		}

		[Conditional("RENSAREN_DEBUG_LOG")]
		public static void PutsG(string format, bool fullCallStack = false)
		{
			_PutsColorCode("00FF00", format, fullCallStack);
		}

		[Conditional("RENSAREN_DEBUG_LOG")]
		public static void PutsB(string format, bool fullCallStack = false)
		{
			_PutsColorCode("8888FF", format, fullCallStack);
		}

		[Conditional("RENSAREN_DEBUG_LOG")]
		public static void PutsY(string format, bool fullCallStack = false)
		{
			_PutsColorCode("FFFF00", format, fullCallStack);
		}

		[Conditional("RENSAREN_DEBUG_LOG")]
		public static void PutsW(string format, bool fullCallStack = false)
		{
			_PutsColorCode("FFFFFF", format, fullCallStack);
		}

		/// <summary>
		/// Logs the message in yellow when the check fails (bCheck is false).
		/// </summary>
		[Conditional("RENSAREN_DEBUG_LOG")]
		public static void PutsWarningCheck(bool bCheck, string format)
		{
			if (!bCheck)
			{
				_PutsColorCode("FFFF00", format, false);
			}
		}


		/// <summary>
		/// _color_code is a hex string without the '#'; _PutsColorCode adds the '#'.
		/// </summary>
		[Conditional("RENSAREN_DEBUG_LOG")]
		public static void PutsColor(string _color_code, string format, bool fullCallStack = false)
		{
			_PutsColorCode(_color_code, format, fullCallStack);
		}

		/// <summary>
		/// Has no Conditional attribute, so it logs in every build configuration.
		/// </summary>
		public static void SystemPuts(string format, bool fullCallStack = false)
		{
			_PutsColorCode("00DD00", format, fullCallStack);
			
		}

		private static void _PutsColorCode(string _color_code,string format, bool fullCallStack)
		{
			string file_info;
			if (fullCallStack)
			{
				// The extracted trace replaces the file:line tag entirely.
				file_info = StackTraceUtility.ExtractStackTrace();
			}
			else
			{
				// Frame 2 skips _PutsColorCode and the public wrapper, so the tag names the line
				// that called Puts*, PutsColor or SystemPuts.
				System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(2, true);
				string file_name = Path.GetFileName(frame.GetFileName());
				int line_number = frame.GetFileLineNumber();
				// Produces a tag such as [Player.cs:42].
				file_info = string.Format(string.Format("[{0}:{1}]", file_name, line_number));
			}

				// format is concatenated into the final message and logged as plain text.
				Debug.Log("<color=#" + _color_code + ">" + format + "  " + file_info + "</color>");
		}


		/// <summary>
		/// Uses the same source tag as _PutsColorCode, but adds no color markup.
		/// </summary>
		private static void _Puts(string format, bool fullCallStack)
		{
			string file_info;
			if (fullCallStack)
			{
				file_info = StackTraceUtility.ExtractStackTrace();
			}
			else
			{
				// Same depth as in _PutsColorCode: frame 0 is _Puts, frame 1 is Puts, frame 2 is
				// the caller.
				System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(2, true);
				string file_name = Path.GetFileName(frame.GetFileName());
				int line_number = frame.GetFileLineNumber();
				file_info = string.Format(string.Format("[{0}:{1}]", file_name, line_number));
			}

			// The message is passed to LogFormat as an argument, so braces in it are logged as text.
			Debug.LogFormat("{0}  {1}", format, file_info);
		}
	}
}

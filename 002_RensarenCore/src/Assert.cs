/*
 * Debug-only assertions that throw a RensarenException when a check fails. Each public check
 * forwards to one of two private _assert overloads. The string overload adds the calling file name
 * and line inside a rich-text color tag. The callback overload throws with only the callback's
 * text.
 */
using System;
using UnityEngine;
using System.Diagnostics;
using System.IO;
using Debug = UnityEngine.Debug;

namespace Rensaren.Core
{
	/// <summary>
	/// Thrown by failed assertions; ToString puts a fixed tag in front of the message.
	/// </summary>
	class RensarenException:Exception
	{
		public RensarenException(string message):base(message)
		{
		}
		public override string ToString()
		{
			return "[RensarenAssertion] 例外が発生しました "+ this.Message;
		}
	}
    public class Assert
    {
        /// <summary>
        /// All methods marked Conditional, including EditorPause, vanish from callers unless
        /// RENSAREN_DEBUG_ASSERT is defined.
        /// </summary>
        [Conditional("RENSAREN_DEBUG_ASSERT")]
        public static void EditorPause(bool is_true)
        {
            // Goes through IsTrue, so the frame _assert reports is EditorPause itself rather than
            // the code that called it.
            Assert.IsTrue(is_true);
        }

        [Conditional("RENSAREN_DEBUG_ASSERT")]
        public static void Stop(string message="")
        {
            Assert._assert(false,message);
        }

        [Conditional("RENSAREN_DEBUG_ASSERT")]
        public static void IsNotNull(object value,string message="")
        {
            Assert._assert(value != null,message);
        }
        
        /// <summary>
        /// Has no Conditional attribute, yet it still does nothing when RENSAREN_DEBUG_ASSERT is
        /// undefined for this assembly, because its call to the conditional _assert is stripped.
        /// </summary>
        public static void IsNotNull(object value,Func<string> messageCallback)
        {
            Assert._assert(value != null, messageCallback);
        }

        [Conditional("RENSAREN_DEBUG_ASSERT")]
        public static void IsNull(object value,string message="")
        {
            Assert._assert(value == null, message);
        }
        
        [Conditional("RENSAREN_DEBUG_ASSERT")]
        public static void IsNull(object value,Func<string> messageCallback)
        {
            Assert._assert(value == null,messageCallback);
        }

        /// <summary>
        /// IsVariable runs the same non-null test as IsNotNull.
        /// </summary>
        [Conditional("RENSAREN_DEBUG_ASSERT")]
        public static void IsVariable(object value, string message = "")
        {
            Assert._assert(value != null, message);
        }

        [Conditional("RENSAREN_DEBUG_ASSERT")]
        public static void IsVariable(object value,Func<string> messageCallback)
        {
            Assert._assert(value != null, messageCallback);
        }

        [Conditional("RENSAREN_DEBUG_ASSERT")]
        public static void IsTrue(bool is_true, string message = "")
        {
            Assert._assert(is_true == true, message);
        }

        [Conditional("RENSAREN_DEBUG_ASSERT")]
        public static void IsTrue(bool is_true, Func<string> messageCallback)
        {
            Assert._assert(is_true == true, messageCallback);
        }

        [Conditional("RENSAREN_DEBUG_ASSERT")]
        private static void _assert(bool check, string message)
        {
            if (check == true)
            {
                return;
            }
            System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(2, true);
            string file_name  = Path.GetFileName(frame.GetFileName());
            int line_number = frame.GetFileLineNumber();
            throw new RensarenException(string.Format(string.Format("<color=#FF8888>{0}  ファイル[{1}  {2}行目 ]</color>",message,file_name,line_number)));
        }

        [Conditional("RENSAREN_DEBUG_ASSERT")]
        private static void _assert(bool check, Func<string> callback)
        {
            if (check == true)
            {
                return;
            }
            System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(2, true);
            string file_name = Path.GetFileName(frame.GetFileName());
            int line_number = frame.GetFileLineNumber();
            // A null callback gives an empty message, and the callback runs only after a failed
            // check, so costly text is built only then.
            throw new RensarenException(callback == null ? "" : callback());
        }
    }
}

using System;

namespace Rensaren.Core
{
    //意図した期待置に値がないとき
    //引数の期待値と違うとき
    public static class ExceptionCheck
    {
        /// <summary>
        /// The message is a composite format string; a placeholder index beyond _args makes
        /// string.Format throw FormatException in place of this exception.
        /// </summary>
        public static void Expected(bool check,string msg,params object[] _args)
        {
            if(!check)
            {
                throw new Exception(string.Format(msg, _args));
            }
        }

        /// <summary>
        /// Throws ArgumentException so callers can tell bad arguments apart from unmet
        /// expectations.
        /// </summary>
        public static void Argument(bool check, string msg, params object[] _args)
        {
            if (!check)
            {
                throw new ArgumentException(string.Format(msg,_args));
            }
        }

        /// <summary>
        /// A condition the data must always meet; the message is used as written.
        /// </summary>
        public static void Assert(bool check, string msg)
        {
            if (!check)
            {
                throw new Exception(msg);
            }
        }

        /// <summary>
        /// Raises a caught failure again as fatal, with the message in front and the cause kept as
        /// the inner exception.
        /// </summary>
        public static void Fatal(Exception _exception, string msg)
        {
            throw new Exception(msg, _exception);
        }

        /// <summary>
        /// Logs the exception with its type, message and stack trace.
        /// </summary>
        public static void PrintExceptionDetails(this Exception _exception)
        {
            UnityEngine.Debug.LogException(_exception);
        }
    }
}

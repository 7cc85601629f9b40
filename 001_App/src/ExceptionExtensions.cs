using System;
using UnityEngine;

/// <summary>
/// Extensions on exceptions.
/// </summary>
public static class ExceptionExtensions
{
    /// <summary>
    /// Logs the exception with its type, message and stack trace, its inner exceptions included.
    /// </summary>
    public static void PrintExceptionDetails(this Exception _exception)
    {
        Debug.LogException(_exception);
    }
}

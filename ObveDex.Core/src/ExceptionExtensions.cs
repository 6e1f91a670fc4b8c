/*
 * Writes an exception's full text and stack trace to debug output; builds without DEBUG defined
 * drop the call.
 */
using System;
using System.Diagnostics;

namespace ObveDex.Core
{
    public static class ExceptionExtensions
    {
        public static void Print(this Exception ex)
        {
            Debug.WriteLine(ex.ToString());
        }
    }
}

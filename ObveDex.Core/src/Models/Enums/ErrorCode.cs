/*
 * Extension that returns an ErrorCodeType's member name; an undefined numeric value yields null.
 */
using System;

namespace ObveDex.Core.Models.Enums
{
    public static class ErrorCode
    {
        internal static string ErrorCodeName(this ErrorCodeType errorCodeType)
        {
            return Enum.GetName(typeof(ErrorCodeType), errorCodeType);
        }
    }
}

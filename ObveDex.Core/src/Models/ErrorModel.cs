/*
 * Error data holding a numeric status code, an ErrorCodeType value, a message, and inner error and
 * exception messages.
 */
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Models
{
    public class ErrorModel
    {
        public int StatusCode { get; set; }
        public string Message { get; set; }
        public ErrorCodeType ErrorCode { get; set; }
        public string InnerErrorMessage { get; set; }
        public string InnerExceptionMessage { get; set; }
    }
}

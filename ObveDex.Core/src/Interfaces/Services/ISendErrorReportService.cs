/*
 * A contract that sends an error report item asynchronously and returns a response item.
 */
using ObveDex.Core.Models.AppItems;

namespace ObveDex.Core.Interfaces.Services;

public interface ISendErrorReportService
{
	Task<ErrorReportResponseItem> SendErrorReportAsync(SendErrorReportItem reportItem);
}

/*
 * Report channels; None is zero, followed by the form variants, a call or a webpage.
 */
namespace ObveDex.Core.Models.Enums;

public enum ErrorReportType
{
	None,
	Form,
	FormWithPhoto,
	FormWithPhotoGps,
	Call,
	Webpage,
}

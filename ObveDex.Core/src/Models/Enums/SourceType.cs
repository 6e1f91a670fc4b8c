/*
 * Source kinds; UnKnown is zero, followed by All and then specific sources.
 */
namespace ObveDex.Core.Models.Enums;

public enum SourceType
{
	UnKnown,
	All,
	XLN,
	DFV,
	DPE
}

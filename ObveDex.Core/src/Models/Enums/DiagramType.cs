/*
 * Two diagram kinds; Line is zero, so it is the default.
 */
namespace ObveDex.Core.Models.Enums;

public enum DiagramType
{
	Line,
	Bar
}

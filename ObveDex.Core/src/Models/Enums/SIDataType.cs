/*
 * Data kinds; None is zero, followed by single select, multiple select and number.
 */
namespace ObveDex.Core.Models.Enums;

public enum SIDataType
{
	None,
	SingleSelect,
	MultipleSelect,
	Number
}

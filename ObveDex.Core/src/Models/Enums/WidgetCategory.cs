/*
 * Widget categories; Common is zero, so it is the default value.
 */
namespace ObveDex.Core.Models.Enums;

public enum WidgetCategory
{
	Common,
	Helkoll,
	SmartControl,
	Production
}

/*
 * Three placemark states; Solved is zero, so it is the default value.
 */
namespace ObveDex.Core.Models.AppItems.MapItems;

public enum PlacemarkStatus
{
	Solved,
	Error,
	Maintenance
}

/*
 * Popup identifiers; NoConsumptionDataExternalUser is zero, so it is the default value.
 */
namespace ObveDex.Core.Models.AppItems;

public enum PopupDialog
{
	NoConsumptionDataExternalUser,
	NoConsumptionDataGeneral,
	HoursNotAvailableForService,

}

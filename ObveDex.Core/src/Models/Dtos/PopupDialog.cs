/*
 * Names three popup dialogs with explicit numbers that fix their underlying values.
 */
namespace ObveDex.Core.Models.Dtos
{
    public enum PopupDialog
    {
        NoConsumptionDataExternalUser = 0,
        NoConsumptionDataGeneral = 1,
        HoursNotAvailableForService = 2,
    }
}

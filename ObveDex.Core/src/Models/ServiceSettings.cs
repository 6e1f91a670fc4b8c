/*
 * Holds a selected date, a tab index and a PeriodType for a view.
 */
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Models;

public class ServiceSettings
{
    public DateTime SelectedDate { get; set; }
    public int SelectedTab { get; set; }
    public PeriodType SelectedPeriodType { get; set; }
}

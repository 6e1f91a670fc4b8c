/*
 * Describes a fault-report entry: its title, its icon and whether the icon goes at the end, its
 * report type, a contact and help text.
 */
using System;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Models.AppItems
{
    public class ErrorReportItem
    {
        public string Title { get; set; }
        public string IconId { get; set; }
        public bool IsIconAtEnd { get; set; }
        public ErrorReportType Type { get; set; }
        public string Contact { get; set; }
        public string HelpText { get; set; }
    }
}

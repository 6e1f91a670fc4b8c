/*
 * One question in a home profile: a display name, key, data type and required flag, with three
 * value slots (text, number and list of text). Limits and PossibleValues describe what input is
 * accepted, and DependentProperties lists linked properties.
 */
using System.Collections.Generic;
using ObveDex.Core.Models.Dtos;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Models.AppItems.SmartInsightsItems
{
    public class HomeProfileOptionItem
    {
        public string Name { get; set; }
        public string Key { get; set; }
        public SIDataType DataType { get; set; }
        public bool IsRequired { get; set; }
        public string ValueString { get; set; }
        public double? ValueNumber { get; set; }
        public List<string> ValueStringMulti { get; set; }
        public LimitsItem Limits { get; set; }
        public List<PossibleValueItem> PossibleValues { get; set; }
        public List<DependentPropertyItem> DependentProperties { get; set; }
    }
}

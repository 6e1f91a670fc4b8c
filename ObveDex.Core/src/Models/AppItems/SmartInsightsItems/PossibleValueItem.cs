/*
 * One selectable choice: a display name, type text and value text.
 */
using System;

namespace ObveDex.Core.Models.AppItems.SmartInsightsItems
{
    public class PossibleValueItem
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
    }
}

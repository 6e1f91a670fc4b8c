using System;
using System.Collections.Generic;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Services
{
    public class ConsumptionData
    {

        public ServiceType ServiceType { get; set; }

        /// <summary>
        /// This represents an actual list of 'ConsumptionItem'
        /// </summary>
        public IList<ConsumptionItem> Consumption { get; set; }

        public DateTime RequestedDate { get; set; }

        public PeriodType RequestedPeriod { get; set; }

        public bool IsCompare { get; set; }
    }
}

using System.Linq;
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

        /// <summary>
        /// The value of the point that holds RequestedDate at the requested resolution (its month for
        /// monthly points), or null when the list has none.
        /// </summary>
        public double? ConsumptionValue => Consumption?.FirstOrDefault(x => RequestedPeriod switch
        {
            PeriodType.Year => x.Date.Year == RequestedDate.Year,
            PeriodType.Month => x.Date.Year == RequestedDate.Year && x.Date.Month == RequestedDate.Month,
            PeriodType.Day => x.Date.Date == RequestedDate.Date,
            _ => x.Date.Date == RequestedDate.Date && x.Date.Hour == RequestedDate.Hour
        })?.Value;

        /// <summary>
        /// Every service's readings (electricity, district heating and production) come in kWh.
        /// </summary>
        public string Unit => "kWh";
    }
}

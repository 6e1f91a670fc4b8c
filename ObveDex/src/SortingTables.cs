/*
 * Plain data holders: SortOptions carries a sort direction and sort type, and ConsumptionTableItem
 * pairs a DateTime and four float values with string properties of matching names.
 */
using System;

namespace ObveDex
{
    public class SortOptions
    {
        public bool Ascending{ get; set; } = true;

        /// <summary>
        /// Together with Ascending's default, a new SortOptions sorts ascending by
        /// TableTitleType.Date until either property is set.
        /// </summary>
        public TableTitleType SortType { get; set; } = TableTitleType.Date;
    }

    public class ConsumptionTableItem
    {
        public DateTime ActualDate { get; set; }

        public float ActualElValue { get; set; }

        public float ActualProdValue { get; set; }

        public float ActualFjarrValue { get; set; }

        public float ActualElMeterValue { get; set; }

        public string Date { get; set; }

        public string El { get; set; }

        public string Prod { get; set; }

        public string Fjarr { get; set; }

        public string ElMeter { get; set; }
    }
}

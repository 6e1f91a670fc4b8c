/*
 * Holds an advice's investment cost: optional fixed and range values, plus a return-on-investment
 * list that starts empty instead of null.
 */
using System.Collections.Generic;

namespace ObveDex.Core.Models.Dtos
{
    public class EnergyAdviceInvestmentCostDto
    {
        public double? Fixed { get; set; }

        public double? RangeFrom { get; set; }

        public double? RangeTo { get; set; }

        public List<EnergyAdviceReturnOfInvestmentDto> Roi { get; set; } = new List<EnergyAdviceReturnOfInvestmentDto>();
    }
}

/*
 * Electricity consumption contract: a price comparison over a date range and area code, plus four
 * queries returning ConsumptionItem lists for one subscription at falling time granularity.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Interfaces.Services;

public interface IConsumptionElService
{
    Task<CompareElHourVariablePriceItem> GetCompareHourVariableAsync(List<ServiceItem> serviceItems, string elAreaCode, DateTime startDate, DateTime endDate);

    /// <summary>
    /// Each finer query is scoped by the next coarser unit: hours for one day, days for a year and
    /// month, months for a year, years unscoped; all pass isHoursMeasured through.
    /// </summary>
    Task<List<ConsumptionItem>> GetConsumptionElHoursAsync(string subscriptionNr, UtilityType utility, DateTime day, string customerId, bool isHoursMeasured);

    Task<List<ConsumptionItem>> GetConsumptionElDaysAsync(string subscriptionNr, UtilityType utility, int year, int month, string customerId, bool isHoursMeasured);

    Task<List<ConsumptionItem>> GetConsumptionElMonthsAsync(string subscriptionNr, UtilityType utility, int year, string customerId, bool isHoursMeasured);

    Task<List<ConsumptionItem>> GetConsumptionElYearsAsync(string subscriptionNr, UtilityType utility, string customerId, bool isHoursMeasured);
}

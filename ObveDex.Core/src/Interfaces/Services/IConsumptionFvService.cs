/*
 * Consumption queries by days, months and years; unlike the electricity variant, the years query
 * still takes a year, and none takes a utility type or hourly flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObveDex.Core.Models.AppItems;

namespace ObveDex.Core.Interfaces.Services;

public interface IConsumptionFvService
{
    Task<List<ConsumptionItem>> GetConsumptionFvDaysAsync(string subscriptionNr, string customerId, int year, int month);

    Task<List<ConsumptionItem>> GetConsumptionFvMonthsAsync(string subscriptionNr, string customerId, int year);

    Task<List<ConsumptionItem>> GetConsumptionFvYearsAsync(string subscriptionNr, string customerId, int year);
}

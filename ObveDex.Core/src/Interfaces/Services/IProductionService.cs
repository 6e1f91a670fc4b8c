/*
 * Declares four async queries that return production items as consumption items for a subscription
 * number, utility and customer id. Each call takes only the date parts that pin its period: a
 * whole day for hours, a year and month for days, a year for months, and nothing for years.
 */
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;

namespace ObveDex.Core.Interfaces.Services;

public interface IProductionService
{
	Task<List<ConsumptionItem>> GetProductionElHours(string subscriptionNr, UtilityType utility, string customerId, DateTime day);
	Task<List<ConsumptionItem>> GetProductionElDays(string subscriptionNr, UtilityType utility, string customerId, int year, int month);
	Task<List<ConsumptionItem>> GetProductionElMonths(string subscriptionNr, UtilityType utility, string customerId, int year);
	Task<List<ConsumptionItem>> GetProductionElYears(string subscriptionNr, UtilityType utility, string customerId);
}

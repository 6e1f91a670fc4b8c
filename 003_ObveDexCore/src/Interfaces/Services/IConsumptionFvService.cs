using ObveDex.Core.Models.AppItems;

namespace ObveDex.Core.Interfaces.Services
{
    public interface IConsumptionFvService
    {
        Task<List<ConsumptionItem>> GetConsumptionFvDaysAsync(string subscriptionNr, string customerId, int year, int month);
        Task<List<ConsumptionItem>> GetConsumptionFvMonthsAsync(string subscriptionNr, string customerId, int year);
        Task<List<ConsumptionItem>> GetConsumptionFvYearsAsync(string subscriptionNr, string customerId, int year);
    }
}

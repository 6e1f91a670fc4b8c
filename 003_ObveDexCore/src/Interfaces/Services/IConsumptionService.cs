using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.Models;

namespace ObveDex.Core.Interfaces.Services
{
    public interface IConsumptionService
    {
        Task<IList<ConsumptionData>> GetServicesConsumptionsAsync(SubscriptionItem subscriptionItem, PeriodType periodType, DateTime date, IEnumerable<ServiceType> serviceTypes, DateTime? compareDate);
        void SyncServicesConsumptions(IEnumerable<ServiceItem> services, PeriodType periodType, DateTime date, DateTime? compareDate);
        Task SaveGraphSettings(DiagramType diagramType);
        Task SaveComparisonSettings(GraphComparisonType graphComparison);
        Task<DiagramType> GetGraphSettings();
        Task<GraphComparisonType> GetComparisonSettings();
        void UpdateGraphWithNewSettings();
        void UpdateServicesViewModel(DateTime selecedDate, int selectedTab, PeriodType selectedPeriodType);
        event EventHandler<ConsumptionItem> GraphSettingsChanged;
        event EventHandler<ServiceSettings> ServiceSettingsChanged;
    }
}

/*
 * Consumption coordination contract mixing data and UI state: it fetches per-service consumption
 * for a subscription, keeps graph and comparison settings in Save/Get pairs, and raises events
 * when graph or service settings change.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ObveDex.Core.Models;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.Services;

namespace ObveDex.Core.Interfaces.Services;

public interface IConsumptionService
{
    /// <summary>
    /// Returns void, so callers cannot await the sync; compareDate is nullable, allowing a call
    /// without a comparison period.
    /// </summary>
    void SyncServicesConsumptions(IEnumerable<ServiceItem> services, PeriodType periodType, DateTime date, DateTime? compareDate);

    Task<IList<ConsumptionData>> GetServicesConsumptionsAsync(SubscriptionItem subscriptionItem, PeriodType periodType, DateTime date, IEnumerable<ServiceType> serviceTypes, DateTime? compareDate = null);

    Task SaveGraphSettings(DiagramType type);

    Task<DiagramType> GetGraphSettings();

    Task SaveComparisonSettings(GraphComparisonType compareisonType);

    Task<GraphComparisonType> GetComparisonSettings();

    void UpdateGraphWithNewSettings();

    void UpdateServicesViewModel(DateTime selecedDate, int selectedTab, PeriodType selectedPeriodType);

    /// <summary>
    /// Subscribers receive a ConsumptionItem for graph changes and ServiceSettings for service
    /// changes.
    /// </summary>
    event EventHandler<ConsumptionItem> GraphSettingsChanged;
    event EventHandler<ServiceSettings> ServiceSettingsChanged;
}

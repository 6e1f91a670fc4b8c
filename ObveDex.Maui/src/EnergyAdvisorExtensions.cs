/*
 * Maps an energy-advice model to the list item view model by copying its fields, inverting the
 * seen flag, and choosing an icon and button text from the advice's type and status.
 */
using ObveDex.Core.Models.AppItems.SmartInsightsItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.Helpers;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Maui;

internal static class EnergyAdvisorExtensions
{
    /// <summary>
    /// A new view model is built on every call. For the button text, Unmarked gives "Klarmarkera",
    /// Completed gives "Klar", and every other status gives "Återställ".
    /// </summary>
    internal static EnergyAdvisorItemViewModel ToEnergyAdviceItemViewModel(this EnergyAdviceItem advice) => new()
        {
            SeenId = advice.SeenId,
            IsUnseen = !advice.IsSeen,
            Id = advice.Id,
            Relevance = advice.Relevance,
            EstimatedYearlySavingsEnergy = advice.EstimatedYearlySavingsEnergy,
            
            Title = advice.Title,
            Subtitle = advice.Subtitle,
            Content = advice.Content,    
            Key = advice.Key,

            Icon = SmartInsightsIconHelper.GetEnergyAdviceIcon(advice.Type),
            ButtonText = (advice.Status != EnergyAdviceStatus.None) ? ((advice.Status == EnergyAdviceStatus.Implemented) 
            ? "Klar" : "Återställ") : "Klarmarkera",

            Status = advice.Status,
            Type = advice.Type,
            ActivatedAt = advice.ActivatedAt,
            UpdatedStatusAt = advice.UpdatedStatusAt
        };
}

/*
 * Extension methods that turn service DTOs into app item models and back for the home profile, and
 * turn DTOs into items one way for energy usage categories, consumption comparisons and forecasts,
 * and energy advice. Most missing collections become empty lists so callers can enumerate without
 * null checks; dependent properties and limits stay null instead. DateTime values read from DTOs
 * are tagged as UTC with DateTime.SpecifyKind, which keeps the clock value and changes only the
 * Kind. Advice items get a SeenId built from the subscription number and advice id, and IsSeen is
 * set by matching that id against a caller-supplied set.
 */
using ObveDex.Core.Helpers.Extensions;
using ObveDex.Core.Models.AppItems.SmartInsightsItems;
using ObveDex.Core.Models.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObveDex.Core
{
    /// <summary>
    /// Stateless holder of the mapping extensions; every method builds new objects and leaves its
    /// input unchanged.
    /// </summary>
    public static class SmartInsightsMapper
    {


        #region ToItems

        /// <summary>
        /// Maps the five option groups one by one; FridgesAndFreezers on the DTO becomes
        /// CoolingEquipments on the item, and ToHomeProfileDto reverses that rename.
        /// </summary>
        internal static HomeProfileItem ToHomeProfileItem(this HomeProfileDto homeProfileDto)
        {
            // A null group becomes an empty list. A null entry inside a group becomes a null
            // entry, because ToHomeProfileOptionItem returns null for null input.
            var properties = homeProfileDto.Properties != null ? homeProfileDto.Properties.Select(propertyDto => propertyDto.ToHomeProfileOptionItem()).ToList() : new List<HomeProfileOptionItem>();
            var cooking = homeProfileDto.Cooking != null ? homeProfileDto.Cooking.Select(cookingDto => cookingDto.ToHomeProfileOptionItem()).ToList() : new List<HomeProfileOptionItem>();
            var appliances = homeProfileDto.Appliances != null ? homeProfileDto.Appliances.Select(applianceDto => applianceDto.ToHomeProfileOptionItem()).ToList() : new List<HomeProfileOptionItem>();
            var fridgesAndFreezers = homeProfileDto.FridgesAndFreezers != null ? homeProfileDto.FridgesAndFreezers.Select(coolingEquipmentDto => coolingEquipmentDto.ToHomeProfileOptionItem()).ToList() : new List<HomeProfileOptionItem>();
            var extras = homeProfileDto.Extras != null ? homeProfileDto.Extras.Select(extrasDto => extrasDto.ToHomeProfileOptionItem()).ToList() : new List<HomeProfileOptionItem>();

            return new HomeProfileItem
            {
                Properties = properties,
                Cooking = cooking,
                Appliances = appliances,
                CoolingEquipments = fridgesAndFreezers,
                Extras = extras
            };
        }


        /// <summary>
        /// Builds fresh Limits, PossibleValues and DependentProperties objects, and copies name,
        /// key, type, required flag and current values over field for field.
        /// </summary>
        internal static HomeProfileOptionItem? ToHomeProfileOptionItem(this HomeProfileOptionDto optionDto)
        {
            if (optionDto == null) return null;

            // Null limits stay null, so "no limits" is not confused with a Min, Max and Step of
            // zero.
            LimitsItem? limits = optionDto.Limits != null ? new LimitsItem { Max = optionDto.Limits.Max, Min = optionDto.Limits.Min, Step = optionDto.Limits.Step } : null;

            // Null PossibleValues become an empty list while null DependentProperties stay null,
            // so a round trip through ToHomeProfileOptionDto keeps null only for the latter.
            List<PossibleValueItem> possibleValues = optionDto.PossibleValues != null
                                                    ? optionDto.PossibleValues.Select(valueDto => new PossibleValueItem { Name = valueDto.Name, Type = valueDto.Type, Value = valueDto.Value }).ToList()
                                                    : new List<PossibleValueItem>();

            // The item side holds the DependentPropertyItem type from the Dtos namespace;
            // ToHomeProfileOptionDto turns each one into a DependentPropertyDto.
            List<Models.Dtos.DependentPropertyItem>? dependentProperties = optionDto.DependentProperties != null
                                                    ? optionDto.DependentProperties.Select(dp => new Models.Dtos.DependentPropertyItem { Property = dp.Property, AcceptedValues = dp.AcceptedValues }).ToList() : null;

            return new HomeProfileOptionItem
            {
                Name = optionDto.Name,
                Key = optionDto.Key,
                DataType = optionDto.DataType,
                IsRequired = optionDto.IsRequired,
                ValueNumber = optionDto.ValueNumber,
                ValueString = optionDto.ValueString,
                ValueStringMulti = optionDto.ValueStringMulti,
                Limits = limits,
                PossibleValues = possibleValues,
                DependentProperties = dependentProperties
            };
        }



        #endregion


        #region ToDtos

        /// <summary>
        /// Inverse of ToHomeProfileItem: null groups become empty DTO lists, and CoolingEquipments
        /// is written back as FridgesAndFreezers.
        /// </summary>
        internal static HomeProfileDto ToHomeProfileDto(this HomeProfileItem homeProfileItem)
        {
            // The null-forgiving operator only silences the nullable warning; a null option in an
            // item list still produces a null entry in the DTO list.
            var properties = homeProfileItem.Properties != null ? homeProfileItem.Properties.Select(property => property.ToHomeProfileOptionDto()!).ToList() : new List<HomeProfileOptionDto>();
            var cooking = homeProfileItem.Cooking != null ? homeProfileItem.Cooking.Select(cooking => cooking.ToHomeProfileOptionDto()!).ToList() : new List<HomeProfileOptionDto>();
            var appliances = homeProfileItem.Appliances != null ? homeProfileItem.Appliances.Select(appliance => appliance.ToHomeProfileOptionDto()!).ToList() : new List<HomeProfileOptionDto>();
            var fridgesAndFreezers = homeProfileItem.CoolingEquipments != null ? homeProfileItem.CoolingEquipments.Select(coolingEquipment => coolingEquipment.ToHomeProfileOptionDto()!).ToList() : new List<HomeProfileOptionDto>();
            var extras = homeProfileItem.Extras != null ? homeProfileItem.Extras.Select(extra => extra.ToHomeProfileOptionDto()!).ToList() : new List<HomeProfileOptionDto>();

            return new HomeProfileDto
            {
                Properties = properties,
                Cooking = cooking,
                Appliances = appliances,
                FridgesAndFreezers = fridgesAndFreezers,
                Extras = extras
            };
        }


        /// <summary>
        /// Mirror of ToHomeProfileOptionItem with the same null rules: null limits and dependent
        /// properties stay null, and null possible values become an empty list.
        /// </summary>
        internal static HomeProfileOptionDto? ToHomeProfileOptionDto(this HomeProfileOptionItem? optionItem)
        {
            if (optionItem == null) return null;

            LimitsDto? limits = optionItem.Limits != null ? new LimitsDto { Max = optionItem.Limits.Max, Min = optionItem.Limits.Min, Step = optionItem.Limits.Step } : null;

            List<PossibleValueDto> possibleValues = optionItem.PossibleValues != null
                                                  ? optionItem.PossibleValues.Select(valueDto => new PossibleValueDto { Name = valueDto.Name, Type = valueDto.Type, Value = valueDto.Value }).ToList()
                                                  : new List<PossibleValueDto>();

            List<DependentPropertyDto>? dependentProperties = optionItem.DependentProperties != null
                                                  ? optionItem.DependentProperties.Select(dp => new DependentPropertyDto { Property = dp.Property, AcceptedValues = dp.AcceptedValues }).ToList() : null;

            return new HomeProfileOptionDto
            {
                Name = optionItem.Name,
                Key = optionItem.Key,
                DataType = optionItem.DataType,
                IsRequired = optionItem.IsRequired,
                ValueNumber = optionItem.ValueNumber,
                ValueString = optionItem.ValueString,
                ValueStringMulti = optionItem.ValueStringMulti,
                Limits = limits,
                PossibleValues = possibleValues,
                DependentProperties = dependentProperties
            };
        }







        #endregion


        #region Other stuff


        /// <summary>
        /// Copies the totals, period and unit as they are and maps each breakdown entry in order;
        /// Percentage values are not checked against TotalValue.
        /// </summary>
        internal static EnergyUsageCategoriesItem ToCategoriesItem(this EnergyUsageCategoriesDto categoriesDto)
        {
            var categories = new List<EnergyCategoryItem>();
            // A missing or empty Breakdown gives an empty Categories list rather than null.
            if (categoriesDto.Breakdown is not null && categoriesDto.Breakdown.Any())
            {
                foreach (var breakdownDto in categoriesDto.Breakdown)
                {
                    categories.Add(breakdownDto.ToCategoryItem());
                }
            }
            var energyUsageCategories = new EnergyUsageCategoriesItem
            {
                Accuracy = categoriesDto.Accuracy,
                TotalValue = categoriesDto.TotalValue,
                From = categoriesDto.From,
                To = categoriesDto.To,
                Unit = categoriesDto.Unit,
                Categories = categories
            };
            return energyUsageCategories;
        }


        /// <summary>
        /// Plain copy of category name, absolute value and percentage share.
        /// </summary>
        internal static EnergyCategoryItem ToCategoryItem(this EnergyCategoryDto categoryDto)
        {
            var categoryItem = new EnergyCategoryItem
            {
                Category = categoryDto.Category,
                Value = categoryDto.Value,
                Percentage = categoryDto.Percentage,
            };

            return categoryItem;

        }

        /// <summary>
        /// Needs a non-null CurrentMonth, because ToConsumptionCurrentMonthCompareValueItem reads
        /// its members without a null check.
        /// </summary>
        internal static CompareForecastSimilarHomeItem ToCompareForecastSimilarHomeItem(this CompareForecastSimilarHomeDto compareDto)
        {
            // Builds the previous-month values inline with the same fields as
            // ToConsumptionCompareValueItem, and marks each From as UTC.
            var previousMonthsItems = compareDto.PrevMonths != null
              ? compareDto.PrevMonths.Select(dto => new ConsumptionCompareValueItem
              {
                  Value = dto.Value,
                  CompPrevMonthPerc = dto.CompPrevMonthPerc,
                  CompPrevYearPerc = dto.CompPrevYearPerc,
                  From = DateTime.SpecifyKind(dto.From, DateTimeKind.Utc)
              }).ToList()
              : new List<ConsumptionCompareValueItem>();
            // Forecast entries go through ToConsumptionValueItem, so a null entry becomes a null
            // item; a null Forecast list becomes an empty list.
            var forecastItems = compareDto.Forecast != null
               ? compareDto.Forecast.Select(dto => dto.ToConsumptionValueItem()).ToList()
               : new List<ConsumptionValueItem>();

            return new CompareForecastSimilarHomeItem
            {
                CurrentMonth = compareDto.CurrentMonth.ToConsumptionCurrentMonthCompareValueItem(),
                PrevMonths = previousMonthsItems,
                Forecast = forecastItems
            };
        }


        /// <summary>
        /// Current, Previous and SimilarHomes each pass through ToConsumptionValueItem, so any of
        /// them may be null on the result; the percentages and SimilarHomesFilter are copied as
        /// they are.
        /// </summary>
        internal static ConsumptionCurrentMonthCompareValueItem ToConsumptionCurrentMonthCompareValueItem(this ConsumptionCurrentMonthCompareValueDto compareDto)
        {

            return new ConsumptionCurrentMonthCompareValueItem
            {
                Current = compareDto.Current.ToConsumptionValueItem(),
                Previous = compareDto.Previous.ToConsumptionValueItem(),
                SimilarHomes = compareDto.SimilarHomes.ToConsumptionValueItem(),
                CompPrevMonthPerc = compareDto.CompPrevMonthPerc,
                CompSimilarHomesPerc = compareDto.CompSimilarHomesPerc,
                SimilarHomesFilter = compareDto.SimilarHomesFilter
            };
        }




        /// <summary>
        /// Null input gives null. From keeps its clock value: 00:00 with Kind Unspecified stays
        /// 00:00 but now has Kind Utc, so later local-time conversions shift it by the device
        /// offset.
        /// </summary>
        internal static ConsumptionCompareValueItem? ToConsumptionCompareValueItem(this ConsumptionCompareValueDto? compareValueDto)
        {
            if (compareValueDto is null) return null;
            return new ConsumptionCompareValueItem
            {
                Value = compareValueDto.Value,
                CompPrevMonthPerc = compareValueDto.CompPrevMonthPerc,
                CompPrevYearPerc = compareValueDto.CompPrevYearPerc,
                From = DateTime.SpecifyKind(compareValueDto.From, DateTimeKind.Utc)
            };
        }

        /// <summary>
        /// Because of the ?. operator, Let only runs when To has a value, so a missing end time
        /// stays null while a present one is tagged UTC like From.
        /// </summary>
        internal static ConsumptionValueItem? ToConsumptionValueItem(this ConsumptionValueDto? consumptionDto)
        {
            if (consumptionDto is null) return null;
            return new ConsumptionValueItem
            {
                Value = consumptionDto.Value,
                From = DateTime.SpecifyKind(consumptionDto.From, DateTimeKind.Utc),
                To = consumptionDto.To?.Let(toValue => DateTime.SpecifyKind(toValue, DateTimeKind.Utc))
            };
        }

        /// <summary>
        /// SeenId joins subscription number and advice id with an underscore, so subscription "S1"
        /// and id "42" give "S1_42". IsSeen is true only if seenIds holds that exact string, and
        /// false when seenIds is null.
        /// </summary>
        internal static EnergyAdviceItem? ToEnergyAdviceItem(this EnergyAdviceDto adviceDto, string subscriptionNr, IEnumerable<string>? seenIds = null)
        {
            // The parameter is not declared nullable, but null input still returns null instead of
            // throwing.
            if (adviceDto is null) return null;
            var seenId = $"{subscriptionNr}_{adviceDto.Id}";

            var energyAdviceItem = new EnergyAdviceItem
            {
                SeenId = seenId,
                Id = adviceDto.Id,
                Relevance = adviceDto.Relevance,
                EstimatedYearlySavingsEnergy = adviceDto.EstimatedYearlySavingsEnergy,
                Title = adviceDto.Title,
                Subtitle = GetEnergiAdviceSubtitle(adviceDto),
                Content = adviceDto.Content,
                Key = adviceDto.Key,
                Status = adviceDto.Status,
                Type = adviceDto.Type,
                ActivatedAt = adviceDto.ActivatedAt?.Let(value => DateTime.SpecifyKind(value, DateTimeKind.Utc)),
                UpdatedStatusAt = adviceDto.UpdatedStatusAt?.Let(value => DateTime.SpecifyKind(value, DateTimeKind.Utc)),
                IsSeen = seenIds != null ? seenIds.Contains(seenId) : false,
            };

            return energyAdviceItem;
        }
        /// <summary>
        /// Rebuilds an existing item with every field copied and only IsSeen recalculated, so seen
        /// state can be refreshed against a new set without the DTO; SeenId keeps its subscription
        /// prefix.
        /// </summary>
        internal static EnergyAdviceItem? ToEnergyAdviceItem(this EnergyAdviceItem adviceItem, IEnumerable<string>? seenIds = null)
        {
            if (adviceItem is null) return null;

            var energyAdviceItem = new EnergyAdviceItem
            {
                SeenId = adviceItem.SeenId,
                Id = adviceItem.Id,
                Relevance = adviceItem.Relevance,
                EstimatedYearlySavingsEnergy = adviceItem.EstimatedYearlySavingsEnergy,
                Title = adviceItem.Title,
                Subtitle = adviceItem.Subtitle,
                Content = adviceItem.Content,
                Key = adviceItem.Key,
                Status = adviceItem.Status,
                Type = adviceItem.Type,
                ActivatedAt = adviceItem.ActivatedAt,
                UpdatedStatusAt = adviceItem.UpdatedStatusAt,
                IsSeen = seenIds != null ? seenIds.Contains(adviceItem.SeenId) : false
            };

            return energyAdviceItem;
        }

        /// <summary>
        /// Builds the Swedish subtitle. Monetary savings take priority over energy savings, and if
        /// neither is present the subtitle is empty.
        /// </summary>
        private static string GetEnergiAdviceSubtitle(EnergyAdviceDto adviceDto)
        {
            if (adviceDto.EstimatedYearlySavingsMonetary is not null && adviceDto.EstimatedYearlySavingsMonetary.Any())
            {
                // Adds up Cost across all entries, for example 300 and 150 give 450; that total is
                // then formatted by ToReadableString with argument 0.
                var totalCost = adviceDto.EstimatedYearlySavingsMonetary.Sum(x => x.Cost);
                return $"Spara upp till {totalCost.ToReadableString(0)} kr årligen!";
            }
            // Reached only when there are no monetary entries, so the kWh figure appears only when
            // no kr amount can be shown.
            if (adviceDto.EstimatedYearlySavingsEnergy.HasValue)
            {
                return $"Spara upp till {adviceDto.EstimatedYearlySavingsEnergy.Value.ToReadableString(0)} kWh årligen!";
            }
            return "";
        }




        #endregion
    }
}

/*
 * Graph comparison modes; NoComparison is zero, so it is the default.
 */
namespace ObveDex.Core.Models.Enums;
public enum GraphComparisonType
{
	NoComparison,
	CompareWithPreviousPeriod,
	CompareElWithProduction,
	CompareElWithFjarrvarme,
	CompareWithElConsumption,
	CompareWithSpotPrices
}

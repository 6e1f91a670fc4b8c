/*
 * Service kinds are stored as text in SQLite through StoreAsText, so renaming a member changes the
 * stored values.
 */
using SQLite;

namespace ObveDex.Core.Models.Enums;

[StoreAsText]
public enum ServiceType
{
	El,
	Produktion,
	Fjarrvarme
}

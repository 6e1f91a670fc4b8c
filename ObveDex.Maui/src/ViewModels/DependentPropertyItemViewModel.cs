/*
 * Pairs a property name with its accepted values; both start null.
 */
using System.Collections.Generic;

namespace ObveDex.Maui.ViewModels;

public class DependentPropertyItemViewModel
{
	public string Property { get; set; }
	public List<string> AcceptedValues { get; set; }
}

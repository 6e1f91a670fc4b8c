/*
 * Collects a list of subscription items under one shared name.
 */
using System.Collections.Generic;

namespace ObveDex.Core.Models.AppItems;

public class GroupedSubscriptionItem
{
	public string Name { get; set; }

	public List<SubscriptionItem> SubscriptionItems { get; set; }
}

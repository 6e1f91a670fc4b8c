/*
 * Contract for logging analytics events by id, either alone, with one name/value parameter, or
 * with a parameter dictionary, or for a Page.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;

namespace ObveDex.Maui.Analytics;

public interface IFirebaseAnalyticsService
{
	void LogEvent(string eventId);

	void LogEvent(string eventId, string paramName, string value);

	void LogEvent(string eventId, IDictionary<string, string> parameters);

	void LogEvent(Page page);
}

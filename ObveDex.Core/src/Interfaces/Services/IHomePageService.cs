/*
 * Home page contract keeping widget selections and widget order as string lists per facility id,
 * with ShowForecastDate as shared state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ObveDex.Core.Models.AppItems.SmartControlItems;

namespace ObveDex.Core.Interfaces.Services;

public interface IHomePageService
{
    Task SetWidgetSettings(List<string> settings, string facilityId);

    Task SetWidgetOrderSettings(List<string> settings, string facilityId);

    Task<List<string>> GetWidgetSettings(string facilityId);

    Task<List<string>> GetWidgetOrderSettings(string facilityId);

    /// <summary>
    /// Update methods return void; changes reach listeners through WidgetSettingsChanged and
    /// AllDataChanged.
    /// </summary>
    void UpdateHomePageData();

    event EventHandler<bool> WidgetSettingsChanged;

    bool ShowForecastDate { get; set; }

    void UpdateAllData();

    event EventHandler<DeviceItem> AllDataChanged;
}

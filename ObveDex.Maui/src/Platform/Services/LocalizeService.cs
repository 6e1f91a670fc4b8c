/*
 * The device's locale for the app: its culture and country, the culture set on the app's threads,
 * and string comparers that sort by a culture's rules (the device's when none is given).
 */
using System.Globalization;
using ObveDex.Core;

namespace ObveDex.Maui.Platform.Services
{
    public class LocalizeService : ILocalizeService
    {
        public string GetCurrentCountry()
        {
            return new RegionInfo(GetCurrentCultureInfo().Name).TwoLetterISORegionName;
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            return CultureInfo.CurrentCulture;
        }

        public void SetLocale()
        {
            var culture = GetCurrentCultureInfo();
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        public IComparer<string> CreateStringComparer(CultureInfo cultureInfo = null)
        {
            return StringComparer.Create(cultureInfo ?? GetCurrentCultureInfo(), false);
        }
    }
}

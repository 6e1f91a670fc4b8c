/*
 * Locale contract for country, culture and string comparison; omitting cultureInfo in
 * CreateStringComparer passes null to the implementation.
 */
using System.Collections.Generic;
using System.Globalization;

namespace ObveDex.Core;
public interface ILocalizeService
{
    string GetCurrentCountry();

    CultureInfo GetCurrentCultureInfo();

    void SetLocale();

    IComparer<string> CreateStringComparer(CultureInfo cultureInfo = null);
}

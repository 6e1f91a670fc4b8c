/*
 * Gives true when the bound value's ToString text is non-empty; null gives false, and ConvertBack
 * always returns null.
 */
using System.Globalization;

namespace ObveDex.Maui;

public class StringNullOrEmptyToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return !string.IsNullOrEmpty(value?.ToString());
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }
}

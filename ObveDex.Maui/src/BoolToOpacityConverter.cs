/*
 * Shows or hides a view through its opacity: true gives 1 and anything else 0, so the view keeps
 * its place in the layout while hidden. ConvertBack gives true for any opacity above 0.
 */
using System.Globalization;

namespace ObveDex.Maui;

public class BoolToOpacityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? 1.0 : 0.0;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value is double opacity && opacity > 0;
}

/*
 * Maps a hex string to a Color and back; non-string input becomes white, and a non-Color value on
 * the way back becomes an empty string.
 */
using Microsoft.Maui.Graphics;
using System.Globalization;

namespace ObveDex.Maui;

public class StringToColorConverter : IValueConverter
{
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is string hex)
            return Color.FromArgb(hex);

        return Color.FromArgb("#FFFFFF");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is Color color)
            return color.ToHex();

        return string.Empty;
    }
}

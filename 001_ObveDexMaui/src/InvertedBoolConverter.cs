/*
 * Negates a bound bool for display, while ConvertBack passes a bool through unchanged.
 */
using System.Globalization;

namespace ObveDex.Maui;

public class InvertedBoolConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is bool)
		{
			bool val = (bool)value;
			return !val;
		}
		// Anything that is not a bool, null included, converts to true.
		return true;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is bool)
		{
			bool val = (bool)value;
			return val;
		}
		return false;
	}
}

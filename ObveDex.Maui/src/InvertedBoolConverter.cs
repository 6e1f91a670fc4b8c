/*
 * Negates a bound bool for display, and ConvertBack negates a bool back again.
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
			return !val;
		}
		return false;
	}
}

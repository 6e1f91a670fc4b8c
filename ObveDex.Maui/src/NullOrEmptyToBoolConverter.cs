/*
 * Yields true only when the bound value is an IList holding at least one item, and ConvertBack
 * always returns a new empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace ObveDex.Maui;

public class NullOrEmptyToBoolConverter : IValueConverter
{
	public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
	{
		IList? list = value as IList;

		// Null and non-list values, such as a plain IEnumerable, give false.
		if (list == null)
		{
			return false;
		}

		return list?.Count > 0;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return new List<object>();
	}
}

/*
 * Turns a bound integer into a grid column collection of equal star-width columns, so a grid can
 * be sized from a count.
 */
using System.Globalization;

namespace ObveDex.Maui;

public class ColumnCountToColumnDefinitionConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only an int is handled; any other value gives null, and zero or a negative count gives
        // an empty collection.
        if (value is int columnCount)
        {
            var columnDefinitions = new ColumnDefinitionCollection();

            for (int i = 0; i < columnCount; i++)
            {
                columnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }

            return columnDefinitions;
        }

        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

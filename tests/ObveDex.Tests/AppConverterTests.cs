/*
 * Calls each view converter's Convert directly with the invariant culture and checks the value a
 * binding would receive, including what null gives.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System.Globalization;
using ObveDex.Maui;

namespace ObveDex.Tests;

/// <summary>The converters that decide whether a view shows and in which colour.</summary>
public class AppConverterTests
{
    /// <summary>
    /// Null is expected to count as false, so a missing flag shows the view.
    /// </summary>
    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    [InlineData(null, true)]
    public void InvertedBoolConverter_shows_what_the_flag_hides(object value, bool shown) =>
        Assert.Equal(shown, new InvertedBoolConverter().Convert(value, typeof(bool), null, CultureInfo.InvariantCulture));

    /// <summary>
    /// Empty and null strings both give false.
    /// </summary>
    [Theory]
    [InlineData("Avbrott", true)]
    [InlineData("", false)]
    [InlineData(null, false)]
    public void StringNullOrEmptyToBoolConverter_shows_only_text(string value, bool shown) =>
        Assert.Equal(shown, new StringNullOrEmptyToBoolConverter().Convert(value, typeof(bool), null, CultureInfo.InvariantCulture));

    [Fact]
    public void NullOrEmptyToBoolConverter_shows_only_a_list_with_items()
    {
        // A null list and an empty list both give false, while one item is enough for true.
        var converter = new NullOrEmptyToBoolConverter();
        Assert.Equal(true, converter.Convert(new List<int> { 1 }, typeof(bool), null, CultureInfo.InvariantCulture));
        Assert.Equal(false, converter.Convert(new List<int>(), typeof(bool), null, CultureInfo.InvariantCulture));
        Assert.Equal(false, converter.Convert(null, typeof(bool), null, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Without a hex string, the colour falls back to white.
    /// </summary>
    [Theory]
    [InlineData("#702082", "#702082")]
    [InlineData(null, "#FFFFFF")]
    public void StringToColorConverter_paints_the_hex_colour_or_white(string hex, string painted) =>
        Assert.Equal(Color.FromArgb(painted), new StringToColorConverter().Convert(hex, typeof(Color), null, CultureInfo.InvariantCulture));

    /// <summary>
    /// Every column gets star width, so the columns share the space equally. A count of zero gives
    /// an empty collection rather than null.
    /// </summary>
    [Theory]
    [InlineData(3, 3)]
    [InlineData(0, 0)]
    public void ColumnCountToColumnDefinitionConverter_makes_equal_columns(int count, int columns)
    {
        var definitions = (ColumnDefinitionCollection)new ColumnCountToColumnDefinitionConverter().Convert(count, typeof(ColumnDefinitionCollection), null, CultureInfo.InvariantCulture);
        Assert.Equal(columns, definitions.Count);
        Assert.All(definitions, d => Assert.Equal(GridLength.Star, d.Width));
    }
}

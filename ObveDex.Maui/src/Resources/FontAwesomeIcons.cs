/*
 * Font Awesome glyphs that XAML names by constant rather than by resource key.
 */
namespace ObveDex.Maui.Resources;

public static class FontAwesomeIcons
{
    public const string ChevronDown = "\uf078";
}

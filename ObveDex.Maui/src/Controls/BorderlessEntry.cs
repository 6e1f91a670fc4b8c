/*
 * Empty Entry subclass; BorderlessEntryHandler checks for this type before restyling it.
 */
namespace ObveDex.Maui.Controls;

public class BorderlessEntry : Entry
{
}

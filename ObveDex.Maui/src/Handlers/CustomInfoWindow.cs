/*
 * Declares an empty class with no fields, properties or methods.
 */
namespace ObveDex.Maui.Handlers;

public class CustomInfoWindow
{
}

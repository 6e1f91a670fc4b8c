/*
 * Passes route-to-page-type registrations straight through to the MAUI Shell routing table.
 */
using Microsoft.Maui.Controls;
using ObveDex.Maui.Services;
using ObveDex.Maui.Views;
using ObveDex.Core.Models;
namespace ObveDex.Maui;
public static partial class Routing
{
    /// <summary>
    /// The full namespace is needed because this class's own name hides MAUI's Routing here.
    /// </summary>
    public static void RegisterRoute(string route, Type type) => Microsoft.Maui.Controls.Routing.RegisterRoute(route, type);
}

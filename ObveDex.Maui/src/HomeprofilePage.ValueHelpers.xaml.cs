/*
 * Adds a private helper to the home profile page that pairs a string with a true flag and returns
 * both as one tuple.
 */
namespace ObveDex.Maui;

using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls;
using ObveDex.Maui;
using ObveDex.Maui.Resources.Language;
using ObveDex.Maui.Utilities;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;
using ObveDex.Maui.Views.Dashboard;
using ObveDex.Maui.Views.SmartInsights;

public partial class HomeProfilePage : ContentPageBase
{
    private sealed partial class ValueHelpers
    {
        /// <summary>
        /// The string is not checked or changed, so "abc" yields ("abc", true), and null or empty
        /// input still comes back with true.
        /// </summary>
        private static (string, bool) WithFlagSet(string value) => (value, true);
    }
}

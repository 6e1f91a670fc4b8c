/*
 * Builds the dashboard page from its XAML and gives it a screen name; a static factory supplies
 * the template that draws each list entry as a label.
 */
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls.Shapes;
using ObveDex.Core.Models;
using ObveDex.Maui.Helper;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.ViewModels.BillPage;
using ObveDex.Maui.Views;
using ObveDex.Maui.Views.Calender;
using ObveDex.Models;
using ObveDex.Services;
using ObveDex.ViewModels;

namespace ObveDex.Maui;

public partial class HomeProfilePage : ContentPageBase
{
	public HomeProfilePage()
	{
        
        InitializeComponent();
        ScreenName = "Dashboard";
    }

    /// <summary>
    /// Static, so callers need no page instance; each call returns a new template whose factory
    /// builds a fresh label for every item.
    /// </summary>
    private static DataTemplate CreateTextItemTemplate()
    {
        return new DataTemplate(() =>
        {
            var label = new Label
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = "SKSansBold",
                FontSize = 14,
                TextColor = Colors.White
            };
            // The path "." binds to the whole item, so each label shows the item's own string
            // form.
            label.SetBinding(Label.TextProperty, ".");
            return label;
        });
    }
}

/*
 * Builds the XAML-defined layout of a page and binds it to the injected measured-value view model.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class MeasuredValuePage : ContentPageBase
{
    public MeasuredValuePage(MeasuredValueViewModel measuredValueViewModel)
    {
        InitializeComponent();
        // Setting this after InitializeComponent lets XAML bindings resolve against the view
        // model.
        this.BindingContext = measuredValueViewModel;
    }
}

using ObveDex.Core.Helpers;
using ObveDex.Core.Helpers.Logging;
using ObveDex.Maui.Helpers;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.ViewModels.NavigationPage;

namespace ObveDex.Maui.Views;

public class ContentPageBase : ContentPage
{
    public ContentPageBase()
    {
        NavigationPage.SetHasNavigationBar(this, !CoreBase.IsTablet);
    }

    public event EventHandler? ViewDisappearing;
    
    public event EventHandler? ViewAppearing;

    protected override void OnDisappearing()
    {
        ViewDisappearing?.Invoke(this, EventArgs.Empty);
        base.OnDisappearing();
    }

    protected override void OnAppearing()
    {
        ViewAppearing?.Invoke(this, EventArgs.Empty);
        if (!CoreBase.IsTablet)
            return;
        if (BindingContext is not IHasNavigator navigator)
            return;
        try
        {
            if (navigator.GetType() == typeof(NavigatorOverview))
                Navigator.Shared = (NavigatorOverview)navigator;
            CoreBase.Analytics!.TrackPage(navigator.GetType().Name.Replace("Navigator", ""));
            navigator.Refresh();
        }
        catch (Exception ex)
        {
            CoreBase.Logger!.Log(ex);
        }
    }
}

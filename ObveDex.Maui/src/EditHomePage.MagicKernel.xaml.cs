/*
 * Runs the home-editing page: the constructor wires tap handlers and places a reorder control
 * whose two callbacks keep the view model's reorder list in step. The back button triggers a
 * closing routine that pops the page and then, depending on the shell state and the startup flag,
 * either restarts sound or refreshes the connection. Separate handlers flip the temperature unit
 * and open the smart-control page.
 */
using AutomataLannoza.UI.Services;
using ObveDex.Core;
using ObveDex.Maui.Helpers;
using ObveDex.Maui.Services;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;
using ObveDex.Maui.Views.CategoryPage;

namespace ObveDex.Maui;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class EditHomePage : ContentPageBase
{
    #region Private fields

    private readonly IMagicKernelService _magicKernelService;
    private readonly IOwner _owner;

    #endregion

    #region Constructor

    public EditHomePage(IMagicKernelService magicKernelService, IOwner owner)
    {
        InitializeComponent();
        _magicKernelService = magicKernelService;
        _owner = owner;
        App.IsFromReorder = true;
        ((App)Application.Current)?.StartRandomly();
        // Both the purchases popup and the start control share one handler, so either tap opens
        // the same page.
        PurchasesPopup.Tapped += CallSmartControl;
        SrartMasinOrOff.Tapped += CallSmartControl;
        MenuTemprature.Tapped += MenuTempratureTapped;
        BackButton.Tapped += BackButtonTapped;
        // The first callback receives each reordered list; the second lets an empty result fall
        // back to the current menu order.
        ReOrderGrid.Children.Add(new ReOrderControl<EditWidgetItemViewModel>(ReOrderMenuItemsUpdate, UpdateListOrder)
        {
            Title = AppResources.ButtonReOrderApp,
            Description = AppResources.DescriptionApp,
            CloseToSmallText = AppResources.CloseToSmallText
        });
    }

    #endregion

    #region private and protected methods

    private async void ClosingCommand()
    {
        try
        {
            DependencyService.Get<IVibration>().VibrationPerform(even: EventVibrates.PageClose);
            await Shell.Current.GoToAsync("..", true);
            // The check runs after the pop has finished, so it sees the page the user returned to.
            if (Shell.Current.CurrentItem.CurrentItem.CurrentItem is null)
            {
                // The startup path clears the flag after fetching the application, so later
                // closings take the sound path instead.
                if (!App.fromStartup)
                {
                    if (DeviceInfo.Current.Platform == DevicePlatform.Android)
                    {
                        // Sound restarts only when neither StillPlay nor SensurView is set;
                        // Android uses its combined sound and vibration service.
                        if (!App.StillPlay && !App.SensurView)
                            DependencyService.Get<IAndroidSoundVibrationService>().Start();
                    }
                    else
                    {
                        if (!App.StillPlay && !App.SensurView)
                            DependencyService.Get<ISoundService>().Start();
                    }
                    Shell.SetNavBarIsVisible(Shell.Current.CurrentPage, true);
                    Shell.SetTabBarIsVisible(Shell.Current.CurrentPage, true);
                }
                else
                {
                    Ioc.Resolve<SingalRxWebsocketService>().CheckConnectionType(true, _owner.ConnectionType);
                    await Ioc.Resolve<IMagicKernelService>().CallGetApplication(future: "0.3");
                    App.fromStartup = false;
                }
            }
            else
                await Ioc.Resolve<SingalRxWebsocketService>().PingMessage();
        }
        catch (Exception ex)
        {
            // ClosingCommand is async void, so failures are logged and shown here rather than
            // thrown to the caller.
            LogService.RecordLog(ex.ToString(), logLevel: LogLevel.Error);
            await Application.Current.MainPage.DisplayAlert(AppResources.Exclamation, ex.Message, "OK");
        }
    }

    private void MenuTempratureTapped(object? sender, EventArgs? e)
    {
        ((App)Application.Current)?.StartRandomly();
        // The header follows the new value: true gives "Celcius", false gives "Fehrenheit".
        Ioc.Resolve<Owner>().IsCelcius = !Ioc.Resolve<Owner>().IsCelcius;
        ViewModel.MenuTemprature.Header = Ioc.Resolve<Owner>().IsCelcius ? "Celcius" : "Fehrenheit";
    }

    private void BackButtonTapped(object? sender, EventArgs? e)
    {
        ((App)Application.Current)?.StartRandomly();
        // ClosingCommand is async void, so this returns before navigation completes.
        ClosingCommand();
    }

    private void ReOrderMenuItemsUpdate(List<EditWidgetItemViewModel> obj)
    {
        ((App)Application.Current)?.StartRandomly();
        ViewModel.ReOrderMenuItems = obj;
    }

    private void UpdateListOrder(List<EditWidgetItemViewModel> paramsVm)
    {
        // Only null or empty input falls through; any non-empty list leaves ReOrderMenuItems
        // unchanged.
        if (paramsVm?.Any() is true)
            return;
        // ToList copies MenuItems, so later reordering does not alter the original collection.
        var temp = ViewModel.MenuItems.ToList();
        ViewModel.ReOrderMenuItems = temp;
    }

    private void CallSmartControl(object? sender, EventArgs? e)
    {
        // The push is not awaited, so this handler returns before navigation completes.
        _ = Navigation.PushAsync(new SmartControl(_owner.FindHomeEntityBy(ViewModel.SmartHome.Id)));
    }

    #endregion
}

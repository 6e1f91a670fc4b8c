/*
 * Sets up the event carousel page: a looping carousel with a dot pager, touch tracking that turns
 * scroll animation on only while a finger is down, an analytics event per finished swipe, and
 * Android and iOS layout options. RegisterEvents and UnRegisterEvents add and remove the same two
 * handlers, so resource changes refresh the page's texts and orientation changes move the pager.
 */
using Microsoft.Maui.Handlers;
using ObveDex.Core.Interfaces.Service;
using ObveDex.Maui.Views;
using ObveDex.Maui.ViewModels;
using static ObveDex.Maui.Utils.LocationUtils;

namespace ObveDex.Maui;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class EventPage : ContentPageBase
{
    public EventPage()
    {
        InitializeComponent();

        CarouselViewControl.Loop = true;
        CarouselViewControl.HorizontalOptions = LayoutOptions.Fill;

        LabelPager.AttachIndicators(CarouselViewControl);
        LabelPager.DotsColor = Color.FromRgb(180, 180, 180);
        LabelPager.SelectedDotColor = Colors.Black;

        var touchListener = new TouchEffect();
        touchListener.Touched += OnCarouselTouched;

        // The same handler serves the map button and the carousel, so touching either enables
        // animated scrolling.
        MapSwitchBt.Effects.Add(touchListener);
        var carouselTouchListener = new TouchEffect();
        carouselTouchListener.Touched += OnCarouselTouched;
        CarouselViewControl.Effects.Add(carouselTouchListener);

        CarouselViewControl.DragCompleted += OnDragCompleted;
        ContentLayout.IgnoreSafeArea = false;
        ContentLayout.HorizontalOptions = LayoutOptions.Fill;

        // This goes through Application.Current, so the resize keyboard mode applies to the whole
        // app, not only this page; nothing is set when there is no current application.
        Application.Current?.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
        On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().SetToolbarPlacement(Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom);
        On<Microsoft.Maui.Controls.PlatformConfiguration.iOS>().SetUseSafeArea(true);
    }

    protected override void RegisterEvents()
    {
        ResourceManager.ResourcesChanged += OnResourcesChanged;
        OrientationManager.OrientationChanged += OnOrientationChanged;
    }

    /// <summary>
    /// Must remove exactly the handlers added in RegisterEvents, or the page stays subscribed to
    /// both managers.
    /// </summary>
    protected override void UnRegisterEvents()
    {
        ResourceManager.ResourcesChanged -= OnResourcesChanged;
        OrientationManager.OrientationChanged -= OnOrientationChanged;
    }

    private void OnOrientationChanged(object? sender, OrientationTool.DisplayOrientation orientation)
    {
        // Landscape gives a bottom margin of -24, any other orientation -36.
        LabelPager.Margin = orientation == OrientationTool.DisplayOrientation.Landscape ? new Thickness() { Bottom = -24 } : new Thickness() { Bottom = -36 };
    }

    private void OnResourcesChanged(object? sender, EventArgs e)
    {
        NolaNoBooking.Text = _resources.EventNoNola();
        MapSwitchBt.Text = _resources.Map();
        EventLoadingText.Text = _resources.EventLoadingText();
        ReloadBt.Text = _resources.AvailableAgain();
        RefreshBt.Text = _resources.AvailableAgain();
        NeedLocationBt.Text = _resources.LocationButtonGeneral();
        NeedLocationText.Text = _resources.LocationMessageGeneral();
        OfflineLabel.Text = _resources.EventOffline();
        OfflineText.Text = _resources.EventOfflineInfo();
        OfflineTryAgain.Text = _resources.EventTryAgain();
    }

    private void OnCarouselTouched(object sender, TouchEventArgs e)
    {
        switch (e.Status)
        {
            case TouchStatus.Started:
                CarouselViewControl.IsScrollAnimated = true;
                break;
            // Both finished and cancelled touches switch animation off, so it does not stay on
            // after an interrupted gesture.
            case TouchStatus.Completed:
            case TouchStatus.Canceled:
                CarouselViewControl.IsScrollAnimated = false;
                break;
            default:
                break;
        }
    }

    private void OnDragCompleted(object[] lastVisibleItems)
    {
        // Takes the first event view model among the visible items; when there is none, including
        // an empty array, nothing is tracked.
        var data = lastVisibleItems.OfType<EventItemViewModel>().FirstOrDefault();

        if (data is null)
        {
            return;
        }

        Analytics.TrackEvent("SwipedEvent", "Header", data.Title);
    }
}

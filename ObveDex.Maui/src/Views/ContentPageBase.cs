/*
 * Base for pages whose binding context may be a BaseViewModel. It forwards binding-context changes
 * to the view model's OnInitialize, and page appearing and disappearing to OnAppearing and
 * Disappearing, and raises ViewAppearing and ViewDisappearing for other listeners. It also offers
 * ScrollToTop, which searches the page content depth-first for the first ScrollView and scrolls it
 * without animation.
 */
using ObveDex.Maui.ViewModels;

namespace ObveDex.Maui.Views;


public abstract class ContentPageBase : ContentPage
{
    protected ContentPageBase()
    {
        // OnInitialize runs each time BindingContext is assigned, for example once when a derived
        // page sets it in its constructor.
        BindingContextChanged += ContentPageBase_BindingContextChanged;
    }

    public event EventHandler? ViewDisappearing;

    public event EventHandler? ViewAppearing;

    void ContentPageBase_BindingContextChanged(object? sender, EventArgs e)
    {
        if (BindingContext is BaseViewModel baseViewModel)
        {
            baseViewModel.OnInitialize();
        }
    }

    protected override void OnAppearing()
    {
        ViewAppearing?.Invoke(this, EventArgs.Empty);
        base.OnAppearing();

        if (BindingContext is BaseViewModel baseViewModel)
        {
            baseViewModel.OnAppearing();
            // Set only for view-model pages, so tapping outside an input closes the soft keyboard.
            HideSoftInputOnTapped = true;
        }
    }

    protected override void OnDisappearing()
    {
        ViewDisappearing?.Invoke(this, EventArgs.Empty);
        base.OnDisappearing();

        if (BindingContext is BaseViewModel baseViewModel)
        {
            baseViewModel.Disappearing();
        }
    }

    ///<summary>
    /// Scrolls the scroll view to top
    ///</summary>
    public void ScrollToTop()
    {
        var scrollView = FindOutermostScrollView(Content);
        if (scrollView != null)
        {
            var scrollY = 0.0;
            // On iOS the target becomes y = -88 instead of 0; on other platforms it stays 0.
            if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
            {
                scrollY = 88;
            }

            // The returned task is not awaited, so ScrollToTop returns before scrolling finishes.
            scrollView.ScrollToAsync(0, -scrollY, false);
        }
    }

    ScrollView? FindOutermostScrollView(View? view)
    {
        if (view is ScrollView scrollView)
        {
            return scrollView;
        }

        if (view is Layout layoutView)
        {
            foreach (var child in layoutView.Children.OfType<View>())
            {
                var result = FindOutermostScrollView(child);
                if (result != null)
                {
                    return result;
                }
            }
        }

        return null;
    }
}

// Stands in for CommunityToolkit.Maui's Popup and its page extensions: a popup shows as a modal page until Close(result).
using System.Reflection;

namespace CommunityToolkit.Maui.Views;

public class Popup : ContentView
{
    INavigation navigation;
    ContentPage host;
    TaskCompletionSource<object> closed;

    public Size Size { get; set; }

    Window window;

    internal async Task<object> ShowAsync(Page page)
    {
        window = page.Window;
        navigation = window?.Navigation ?? page.Navigation;
        closed = new TaskCompletionSource<object>();
        var result = closed.Task;
        if (!Size.IsZero)
        {
            WidthRequest = Size.Width;
            HeightRequest = Size.Height;
        }

        host = new PopupPage(this);
        await Quietly(window, "IsPushingModalStack", () => navigation.PushModalAsync(host, false));
        return await result;
    }

    public async void Close(object result = null)
    {
        var page = host;
        var done = closed;
        host = null;
        closed = null;
        if (page == null)
            return;

        try
        {
            if (navigation.ModalStack.LastOrDefault() == page)
                await Quietly(window, "IsPoppingModalStack", () => navigation.PopModalAsync(false));
        }
        finally
        {
            page.Content = null;
            done.TrySetResult(result);
        }
    }

    // On a device a popup is a dialog over its page, which neither disappears nor appears again: the popup's page
    // goes on the window's modal stack as the Shell pushes and pops its own modals, without the page's lifecycle.
    static async Task Quietly(Window window, string flag, Func<Task> change)
    {
        var section = (window?.Page as Shell)?.CurrentItem?.CurrentItem;
        var property = section == null ? null : typeof(ShellSection).GetProperty(flag, BindingFlags.Instance | BindingFlags.NonPublic);
        property?.SetValue(section, true);
        try
        {
            await change();
        }
        finally
        {
            property?.SetValue(section, false);
        }
    }

    // The modal page that hosts a shown popup; the back button dismisses it without a result.
    class PopupPage : ContentPage
    {
        readonly Popup popup;

        public PopupPage(Popup popup)
        {
            this.popup = popup;
            Content = popup;
        }

        protected override bool OnBackButtonPressed()
        {
            popup.Close();
            return true;
        }
    }
}

public static class PopupExtensions
{
    public static Task<object> ShowPopupAsync(this Page page, Popup popup) => popup.ShowAsync(page);

    public static void ShowPopup(this Page page, Popup popup) => _ = popup.ShowAsync(page);
}

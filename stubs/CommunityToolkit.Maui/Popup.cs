// Stands in for CommunityToolkit.Maui's Popup and its page extensions: a popup shows as a modal page until Close(result).
using System.Reflection;

namespace CommunityToolkit.Maui.Views;

public class Popup : ContentView
{
    // A popup shows over the page without taking it off the screen: the page below gets no Disappearing when the popup
    // opens and no Appearing when it closes (the modal page's navigation sends neither to a page that has appeared).
    static readonly FieldInfo Appeared = typeof(Page).GetField("_hasAppeared", BindingFlags.Instance | BindingFlags.NonPublic)!;

    INavigation navigation;
    ContentPage host;
    TaskCompletionSource<object> closed;

    public Size Size { get; set; }

    internal async Task<object> ShowAsync(Page page)
    {
        navigation = page.Navigation;
        closed = new TaskCompletionSource<object>();
        var result = closed.Task;
        if (!Size.IsZero)
        {
            WidthRequest = Size.Width;
            HeightRequest = Size.Height;
        }

        host = new PopupPage(this);
        var below = (page as Shell)?.CurrentPage ?? page;
        var appeared = Appeared.GetValue(below);
        Appeared.SetValue(below, false);
        await navigation.PushModalAsync(host, false);
        Appeared.SetValue(below, appeared);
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
                await navigation.PopModalAsync(false);
        }
        finally
        {
            page.Content = null;
            done.TrySetResult(result);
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

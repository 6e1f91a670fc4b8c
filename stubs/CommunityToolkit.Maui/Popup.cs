// Stands in for CommunityToolkit.Maui's Popup and its page extensions: a popup shows above the app's pages until
// Close(result), in a page of its own that the phone shows on top; like the toolkit's platform dialog, it leaves the
// page below shown (no navigation, no Disappearing or Appearing).
namespace CommunityToolkit.Maui.Views;

public class Popup : ContentView
{
    static readonly List<Page> shown = [];
    ContentPage host;
    TaskCompletionSource<object> closed;

    public Size Size { get; set; }

    /// <summary>The pages of the popups now shown, the latest last.</summary>
    public static IReadOnlyList<Page> Shown
    {
        get
        {
            lock (shown)
                return shown.ToList();
        }
    }

    internal Task<object> ShowAsync(Page page)
    {
        closed = new TaskCompletionSource<object>();
        if (!Size.IsZero)
        {
            WidthRequest = Size.Width;
            HeightRequest = Size.Height;
        }

        host = new PopupPage(this) { Parent = (Element)page.Window ?? page };
        lock (shown)
            shown.Add(host);
        return closed.Task;
    }

    public void Close(object result = null)
    {
        var page = host;
        var done = closed;
        host = null;
        closed = null;
        if (page == null)
            return;

        lock (shown)
            shown.Remove(page);
        page.Content = null;
        done.TrySetResult(result);
    }

    // The page that holds a shown popup; the back button dismisses it without a result.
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

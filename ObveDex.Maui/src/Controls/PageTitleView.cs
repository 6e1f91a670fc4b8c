/*
 * A page's title for Shell.TitleView: its text, centred in the title bar when IsCentered is set.
 */
namespace ObveDex.Maui.Controls;

public class PageTitleView : ContentView
{
    /// <summary>
    /// The callback copies each new value straight into the label, which has no binding of its own.
    /// </summary>
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(PageTitleView), propertyChanged: (b, o, n) => ((PageTitleView)b).label.Text = (string)n);

    /// <summary>
    /// The callback runs only on a change, so until IsCentered becomes true the label keeps the
    /// horizontal options it was created with; false afterwards moves it to the start.
    /// </summary>
    public static readonly BindableProperty IsCenteredProperty =
        BindableProperty.Create(nameof(IsCentered), typeof(bool), typeof(PageTitleView), false,
            propertyChanged: (b, o, n) => ((PageTitleView)b).label.HorizontalOptions = (bool)n ? LayoutOptions.Center : LayoutOptions.Start);

    /// <summary>
    /// The view's only content: white bold text at size 16, vertically centred.
    /// </summary>
    readonly Label label = new() { VerticalOptions = LayoutOptions.Center, TextColor = Colors.White, FontFamily = "SKSansBold", FontSize = 16 };

    public PageTitleView()
    {
        Content = label;
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public bool IsCentered
    {
        get => (bool)GetValue(IsCenteredProperty);
        set => SetValue(IsCenteredProperty, value);
    }
}

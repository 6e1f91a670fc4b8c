// Stands in for CommunityToolkit.Maui's Expander: a header whose tap shows or hides the content.
using System.Windows.Input;

namespace CommunityToolkit.Maui.Views;

/// <summary>
/// Unlike the toolkit's Expander, this one has no Direction property, so the content always shows
/// below the header, and it raises no ExpandedChanged event when a tap toggles it.
/// </summary>
[ContentProperty(nameof(Content))]
public class Expander : VerticalStackLayout
{
    public static readonly BindableProperty HeaderProperty =
        BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), propertyChanged: OnHeaderChanged);

    public static readonly BindableProperty ContentProperty =
        BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), propertyChanged: (b, o, n) => ((Expander)b).body.Content = (View)n);

    public static readonly BindableProperty IsExpandedProperty =
        BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Expander)b).body.IsVisible = (bool)n);

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(Expander));

    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(Expander));

    readonly ContentView body = new() { IsVisible = false };
    readonly TapGestureRecognizer headerTap = new();

    public Expander()
    {
        headerTap.Command = new Command(OnHeaderTapped);
        Children.Add(body);
    }

    public View Header
    {
        get => (View)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public View Content
    {
        get => (View)GetValue(ContentProperty);
        set => SetValue(ContentProperty, value);
    }

    public bool IsExpanded
    {
        get => (bool)GetValue(IsExpandedProperty);
        set => SetValue(IsExpandedProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    static void OnHeaderChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var expander = (Expander)bindable;
        if (oldValue is View oldHeader)
        {
            oldHeader.GestureRecognizers.Remove(expander.headerTap);
            expander.Children.Remove(oldHeader);
        }

        if (newValue is View header)
        {
            header.GestureRecognizers.Add(expander.headerTap);
            expander.Children.Insert(0, header);
        }
    }

    void OnHeaderTapped()
    {
        IsExpanded = !IsExpanded;
        if (Command?.CanExecute(CommandParameter) == true)
            Command.Execute(CommandParameter);
    }
}

// Stands in for Syncfusion's SfTabView: a row of tab headers to tap and the selected tab's content below it.
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Syncfusion.Maui.TabView;

[ContentProperty(nameof(Items))]
public class SfTabView : ContentView
{
    public static readonly BindableProperty SelectedIndexProperty =
        BindableProperty.Create(nameof(SelectedIndex), typeof(double), typeof(SfTabView), 0d, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfTabView)b).OnSelectedIndexChanged((double)o, (double)n));

    public static readonly BindableProperty IndicatorPlacementProperty =
        BindableProperty.Create(nameof(IndicatorPlacement), typeof(TabIndicatorPlacement), typeof(SfTabView), TabIndicatorPlacement.Bottom);

    public static readonly BindableProperty IndicatorBackgroundProperty =
        BindableProperty.Create(nameof(IndicatorBackground), typeof(Brush), typeof(SfTabView));

    readonly HorizontalStackLayout headers = new();
    readonly Grid pages = new();

    public SfTabView()
    {
        Items.CollectionChanged += OnItemsChanged;
        Content = new VerticalStackLayout { Children = { headers, pages } };
    }

    public event EventHandler<TabSelectionChangedEventArgs> SelectionChanged;

    public ObservableCollection<SfTabItem> Items { get; } = new();

    public double SelectedIndex
    {
        get => (double)GetValue(SelectedIndexProperty);
        set => SetValue(SelectedIndexProperty, value);
    }

    public TabIndicatorPlacement IndicatorPlacement
    {
        get => (TabIndicatorPlacement)GetValue(IndicatorPlacementProperty);
        set => SetValue(IndicatorPlacementProperty, value);
    }

    public Brush IndicatorBackground
    {
        get => (Brush)GetValue(IndicatorBackgroundProperty);
        set => SetValue(IndicatorBackgroundProperty, value);
    }

    // Each tab gets a header button and a page that is visible while the tab is selected.
    void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        headers.Children.Clear();
        pages.Children.Clear();
        foreach (var item in Items)
        {
            var index = headers.Children.Count;
            var header = new Button { Command = new Command(() => SelectedIndex = index) };
            header.SetBinding(Button.TextProperty, new Binding(nameof(SfTabItem.Header), source: item));
            header.SetBinding(IsVisibleProperty, new Binding(nameof(IsVisible), source: item));
            headers.Children.Add(header);
            pages.Children.Add(new ContentView { Content = item });
        }

        ShowSelected();
    }

    void OnSelectedIndexChanged(double oldIndex, double newIndex)
    {
        ShowSelected();
        SelectionChanged?.Invoke(this, new TabSelectionChangedEventArgs { OldIndex = oldIndex, NewIndex = newIndex });
    }

    void ShowSelected()
    {
        for (var i = 0; i < Items.Count; i++)
        {
            var selected = i == (int)SelectedIndex;
            ((View)pages.Children[i]).IsVisible = selected;
            VisualStateManager.GoToState(Items[i], selected ? "Selected" : "Normal");
        }
    }
}

public class TabSelectionChangedEventArgs : EventArgs
{
    public double NewIndex { get; init; }

    public double OldIndex { get; init; }
}

public enum TabIndicatorPlacement
{
    Bottom
}

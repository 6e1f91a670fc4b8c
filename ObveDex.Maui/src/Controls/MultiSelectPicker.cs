/*
 * A list of options with a check box each, for questions that take several answers. SelectedIndices
 * holds the positions of the checked options in ItemsSource; every change hands out a new list.
 */
namespace ObveDex.Maui.Controls;

public class MultiSelectPicker : VerticalStackLayout
{
    public static readonly BindableProperty ItemsSourceProperty =
        BindableProperty.Create(nameof(ItemsSource), typeof(IList<string>), typeof(MultiSelectPicker), propertyChanged: (b, o, n) => ((MultiSelectPicker)b).BuildRows());

    public static readonly BindableProperty SelectedIndicesProperty =
        BindableProperty.Create(nameof(SelectedIndices), typeof(List<int>), typeof(MultiSelectPicker), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (b, o, n) => ((MultiSelectPicker)b).BuildRows());

    private readonly List<CheckedItem> items = new();
    /// <summary>
    /// Set while rows are rebuilt or while a check box writes SelectedIndices, so the property
    /// callback that this write triggers does not rebuild the rows under the tapped check box.
    /// </summary>
    private bool building;

    public IList<string> ItemsSource
    {
        get => (IList<string>)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public List<int> SelectedIndices
    {
        get => (List<int>)GetValue(SelectedIndicesProperty);
        set => SetValue(SelectedIndicesProperty, value);
    }

    /// <summary>
    /// Rebuilds every row from scratch whenever either property changes, checking each option whose
    /// position is in SelectedIndices; for example three options with [0, 2] give rows 0 and 2
    /// checked.
    /// </summary>
    private void BuildRows()
    {
        if (building)
            return;

        building = true;
        Children.Clear();
        items.Clear();
        for (var i = 0; i < (ItemsSource?.Count ?? 0); i++)
        {
            var item = new CheckedItem { Position = i, Text = ItemsSource[i], IsChecked = SelectedIndices?.Contains(i) == true };
            items.Add(item);

            var checkBox = new CheckBox { IsChecked = item.IsChecked };
            checkBox.CheckedChanged += (sender, e) =>
            {
                item.IsChecked = e.Value;
                building = true;
                // Assigns a new list, so the bindable property sees a different value and the
                // two-way binding passes it on; positions follow option order, so checking 2 and
                // then 0 gives [0, 2].
                SelectedIndices = items.Where(x => x.IsChecked).Select(x => x.Position).ToList();
                building = false;
            };
            Children.Add(new HorizontalStackLayout { Children = { checkBox, new Label { Text = item.Text, VerticalOptions = LayoutOptions.Center } } });
        }
        building = false;
    }
}

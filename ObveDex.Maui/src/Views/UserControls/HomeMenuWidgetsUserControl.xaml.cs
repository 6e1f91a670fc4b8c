/*
 * Keeps a grid of HomeMenuWidgetCellUserControl cells in step with the widget collection of the
 * binding context's view model. When the context changes, it subscribes to that collection. Each
 * added WidgetModel gets a new cell configured from the model's fields, plus a tap handler. Each
 * removed model's cell is found by its ClickCommandParameter and taken out. Per-model property
 * changes update visibility and the value flag, and IsEditMode changes are copied to every cell.
 */
using System.Collections.Specialized;
using System.ComponentModel;

namespace ObveDex.Maui.Views.UserControls;

public partial class HomeMenuWidgetsUserControl : ContentViewBase
{
    public HomeMenuWidgetsUserControl()
    {
        InitializeComponent();

        // The widget collection is only reachable once a binding context exists, so the hook waits
        // for this event.
        this.BindingContextChanged += HomeMenuWidgetsUserControl_BindingContextChanged;
    }

    private void HomeMenuWidgetsUserControl_BindingContextChanged(object? sender, EventArgs e)
    {
        // With no view model yet there is nothing to subscribe to; a later context change tries
        // again.
        if (vm == null)
            return;

        // Only later Add and Remove notifications create or drop cells. Items already in Widgets
        // at subscription time get no cell from this handler.
        vm.Widgets.CollectionChanged += WidgetModelCollection_CollectionChanged;

    }

    private async void WidgetModelCollection_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Only Add and Remove are handled; Reset, Replace and Move leave the grid as it is.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach(WidgetModel item in e.NewItems.Cast<WidgetModel>())
                {
                    // This subscription lets Widget_PropertyChanged react to the model; the Remove
                    // branch undoes it.
                    item.PropertyChanged += Widget_PropertyChanged;


                    HomeMenuWidgetCellUserControl widgetControl = new HomeMenuWidgetCellUserControl();

                    if(item.ShowLogo)
                    {
                        widgetControl.ImageSource = ImageSource.FromFile(item.Logo);
                        widgetControl.IsImageVisible = true;
                    }

                    // A non-null Icon selects the font-icon look; otherwise the cell is marked
                    // circular. Both branches place the cell at row 0, column 0.
                    if(item.Icon != null)
                    {
                        widgetControl.IsCircularImageSource = false;
                        widgetControl.SetValue(Grid.ColumnProperty, 0);
                        widgetControl.SetValue(Grid.RowProperty, 0);
                        widgetControl.Icon = item.Icon;
                        widgetControl.IconFamily = item.IconFamily;
                        widgetControl.IsIconVisible = true;
                    }
                    else
                    {
                        widgetControl.IsCircularImageSource = true;
                        widgetControl.SetValue(Grid.ColumnProperty,0);
                        widgetControl.SetValue(Grid.RowProperty, 0);
                    }

                    TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer();
                    gestureRecognizer.CommandParameter = item;
                    // A tap passes the model to OpenWidgetCommand. If that command is null, a
                    // fallback navigates to the "/ScanPage" route and ignores the parameter.
                    gestureRecognizer.Command = OpenWidgetCommand ?? new Command(async () => await Shell.Current.GoToAsync("/ScanPage"));
                    widgetControl.GestureRecognizers.Add(gestureRecognizer);

                    
                    widgetControl.Text = item.Title;
          
                    // Initial visibility comes from ShowInSelection, while later updates in
                    // Widget_PropertyChanged follow IsVisibleOnHome.
                    widgetControl.IsVisible = item.ShowInSelection;
                    widgetControl.ShowValue = item.ShowValue;

                    widgetControl.IsEditMode = IsEditMode;
                    widgetControl.ClickCommand = RemoveWidgetCommand;
                    // The model doubles as the lookup key: the Remove branch finds this cell by
                    // reference equality on ClickCommandParameter.
                    widgetControl.ClickCommandParameter = item;


                    WidgetContainerGrid.Add(widgetControl);
                      
                }
                break;

            case NotifyCollectionChangedAction.Remove:
                foreach (WidgetModel item in e.OldItems.Cast<WidgetModel>())
                {
                    item.PropertyChanged -= Widget_PropertyChanged;

                    // Reference equality means only the exact model instance added earlier
                    // matches. When nothing matches, the item is skipped.
                    var removedControl = WidgetContainerGrid.Children.OfType<HomeMenuWidgetCellUserControl>().FirstOrDefault(x => ReferenceEquals(x.ClickCommandParameter, item));
                    if (removedControl != null)
                        WidgetContainerGrid.Remove(removedControl);
                        
                    
                }
                break;

        }
    }

    private void Widget_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if(e.PropertyName == nameof(WidgetModel.IsVisibleOnHome))
        {
            // Takes the first child whose BindingContext is the changed model. When no child
            // matches, the change has no effect.
            var widgetControl = WidgetContainerGrid.Children.Where(x => x.BindingContext == sender).FirstOrDefault();

            if(widgetControl != null)
                widgetControl.IsVisible = ((WidgetModel)sender).IsVisibleOnHome;

        }
        else if(e.PropertyName == nameof(WidgetModel.ShowValue))
        {
            var widgetControl = WidgetContainerGrid.Children.Where(x=>x.BindingContext == sender).FirstOrDefault();

            if (widgetControl != null)
                ((HomeMenuWidgetCellUserControl) widgetControl).ShowValue = ((WidgetModel)sender).ShowValue;
        }
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // The foreach casts every child to HomeMenuWidgetCellUserControl, so the grid must hold
        // only such cells.
        if (propertyName == nameof(IsEditMode))
        {
            foreach (HomeMenuWidgetCellUserControl item in WidgetContainerGrid.Children)
            {
                item.IsEditMode = IsEditMode;
            }
        }
    }





    public event EventHandler? RowsChanged;
    public const string WidgetsPropertyName = nameof(Widgets);
    /// <summary>
    /// OneWay: the control reads Widgets but never writes it back. OnWidgetsChanged runs on each
    /// change and only checks the new value for null.
    /// </summary>
    public static readonly BindableProperty WidgetsProperty = BindableProperty.Create(
            propertyName: WidgetsPropertyName,
            returnType: typeof(HomeMenuWidgetsViewModel),
            declaringType: typeof(HomeMenuWidgetsUserControl),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnWidgetsChanged
        );
    private static void OnWidgetsChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (HomeMenuWidgetsUserControl)bindable;

        if (control.Widgets == null)
            return;
    }
    public HomeMenuWidgetsViewModel Widgets
    {
        get { return (HomeMenuWidgetsViewModel)GetValue(WidgetsProperty); }
        set { SetValue(WidgetsProperty, value); }
    }

}

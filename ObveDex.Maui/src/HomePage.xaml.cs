/*
 * Builds the home page's widget layout from the injected view model and animates widgets into
 * their new places when the view model reports a reorder. The layout is treated as three widgets
 * per row, and every affected widget moves at once over 300 ms.
 */
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class HomePage : ContentPageBase
{

    public HomePage(HomePageViewModel viewModel)
    {
            InitializeComponent();
        BindableLayout.SetItemTemplate(flexLayout, new DataTemplate(new WidgetTemplate().LoadDataTemplate));
        BindingContext = viewModel;

        viewModel.WidgetsReordered += OnWidgetsReordered;
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
        }
    }

    async Task OnWidgetsReordered(object sender, int widgetToMoveIndex, int widgetToInsertIndex)
    {
        await AnimateWidgetsReordering(widgetToMoveIndex, widgetToInsertIndex);
    }

    async Task AnimateWidgetsReordering(int widgetToMoveIndex, int widgetToInsertIndex)
    {
        var children = flexLayout.Children;
        
        var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
        // The width is in device-independent units, e.g. 1080 pixels at density 2.625 gives about
        // 411, which selects a top margin of 12.
        var screenResolution = mainDisplayInfo.Width /mainDisplayInfo.Density;
        var widgetTopMargin = screenResolution > 510 ? 15 :
                              screenResolution > 410 ? 12 :
                              screenResolution > 389 ? 8 :
                                                       3; 

        var startIndex = Math.Min(widgetToMoveIndex, widgetToInsertIndex);
        var endIndex = Math.Max(widgetToMoveIndex, widgetToInsertIndex);

        var animationTasks = new List<Task>();
        for (var i = startIndex; i <= endIndex; i++)
        {
            var child = (View)children.ElementAt(i);
            var oldIndex = flexLayout.Children.IndexOf(child);
            // Moving 4 to 1 gives 4→1 and 1, 2, 3→2, 3, 4, while moving 1 to 4 gives 1→4 and 2, 3,
            // 4→1, 2, 3.
            var newIndex = oldIndex == widgetToMoveIndex ? widgetToInsertIndex :
                           oldIndex < widgetToMoveIndex ? oldIndex + 1 : oldIndex - 1;

            var oldRow = oldIndex / 3;
            var oldColumn = oldIndex % 3;
            var newRow = newIndex / 3;
            var newColumn = newIndex % 3;

            // For example, index 2 moving to 3 goes from row 0, column 2 to row 1, column 0, so it
            // shifts two thirds of the width left and one row down.
            var translationX = (newColumn - oldColumn) * (flexLayout.Width *0.333);
            var translationY = (newRow - oldRow) * (child.Height + widgetTopMargin);

            animationTasks.Add(child.TranslateTo(translationX, translationY, 300, Easing.Linear));
        }

        await Task.WhenAll(animationTasks);
    }
    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
    }
}

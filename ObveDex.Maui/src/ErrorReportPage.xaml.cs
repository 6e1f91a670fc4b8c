/*
 * Sets up the error report page: item templates for the three option lists, a call template
 * extended with a call button, then the view model; the back button is ignored while that view
 * model is busy.
 */
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class ErrorReportPage : ContentPageBase
{
    public ErrorReportPage(ErrorReportViewModel viewModel)
    {
        InitializeComponent();
        // The page is passed as the only parent so the row template can find ErrorReportRoot and
        // the page's resources.
        BindableLayout.SetItemTemplate(selectedOptions, new DataTemplate(new SelectedOptionTemplate { parentValues = new object[] { this } }.LoadDataTemplate));
        BindableLayout.SetItemTemplate(checkPoints, new DataTemplate(new CheckPointTemplate().LoadDataTemplate));
        BindableLayout.SetItemTemplate(otherPlaceOptions, CreateErrorOptionTemplate());
        var selector = (ErrorReportFormTemplateSelector)Resources["ErrorReportFormTemplateSelector"];
        // The original template is kept in a local so the replacement builds from it, not from
        // itself; the button goes in at index 1, after the first child.
        var callTemplate = selector.CallTemplate;
        selector.CallTemplate = new DataTemplate(() =>
        {
            var layout = (Layout)callTemplate.CreateContent();
            layout.Insert(1, (View)LoadErrorReportCallButtonTemplate());
            return layout;
        });
        BindingContext = viewModel;
    }

    private sealed partial class SelectedOptionTemplate
    {
        internal object[] parentValues;
    }

    protected override bool OnBackButtonPressed()
    {
        if (BindingContext is BaseViewModel viewModel)
        {
            if (viewModel.IsBusy)
            {
                // Do nothing
                return true;
            }
        }

        return base.OnBackButtonPressed();
    }
}

/*
 * Page that builds its XAML controls, then binds them to the agreements view model it receives.
 */
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class AgreementsPage : ContentPageBase
{
	public AgreementsPage(AgreementsViewModel vm)
	{
		InitializeComponent();
		// Bindings declared in the XAML resolve against this view model.
		BindingContext = vm;
	}


    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
    }
}

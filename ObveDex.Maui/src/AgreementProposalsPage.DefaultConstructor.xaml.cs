/*
 * Gives the page a parameterless constructor that loads its compiled XAML.
 */
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AgreementProposalsPage : ContentPageBase
{
	public AgreementProposalsPage()
	{
		// Named XAML elements stay null until this runs.
		InitializeComponent();
	}
}

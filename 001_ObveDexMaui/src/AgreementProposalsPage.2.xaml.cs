using Microsoft.Maui.Controls.Xaml;

using ObveDex.Core.Abstracts;
using ObveDex.Maui.Helpers;
using ObveDex.Maui.Layouts.ListViews.Partials;
using ObveDex.Maui.ViewModels.Controls.ListView.Abstracts;
using ObveDex.Maui.Views;
using ObveDex.Maui.Views.Agreements;

namespace ObveDex.Maui
{
    [XamlFilePath("Views\\Agreements\\AgreementProposalsPage.xaml")]
	public partial class AgreementProposalsPage : ContentPageBase
	{
	}
}

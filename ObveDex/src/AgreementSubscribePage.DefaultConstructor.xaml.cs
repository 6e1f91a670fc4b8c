/*
 * Gives the subscription page a parameterless constructor that only loads its compiled XAML
 * layout.
 */
using Microsoft.AppCenter.Analytics;
using ObveDex.ViewModels;
using ObveDex.Core.Models.AppItems;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AgreementSubscribePage : ContentPage
	{
		public AgreementSubscribePage()
		{
			// Named elements from the XAML stay null until this call builds them.
			InitializeComponent();
		}
    }
}

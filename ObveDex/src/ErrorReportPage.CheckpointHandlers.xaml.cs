/*
 * Handles two taps on the error report page. A concern tap builds an ErrorReportViewModel for the
 * tapped checkpoint and makes it the page's binding context. A request-fix tap reads that
 * context's checkpoint and shows it in a popup anchored to the tapped button.
 */
using System;
using ObveDex.Core.InversionOfControl;
using ObveDex.Core.Services.AppServices.ErrorReporting;
using ObveDex.Core.Services.Essentials;
using ObveDex.Core.ViewModels.SubViewModels.CheckPointsRoute;
using ObveDex.Resources;
using ObveDex.ViewModels.MasterDetailPages.Main;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObveDex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorReportPage : ContentPage
    {
        public ErrorReportPage()
		{
            
        }

        public async void ReqFix_Clicked(object sender, System.EventArgs e)
		{
			var popview = this.FindByName<Xamarin.CommunityToolkit.UI.Views.Popup>("ReqFixPopup");
			var vm = this.BindingContext as ObveDex.Core.ViewModels.SubViewModels.CheckPointsRoute.ErrorReportViewModel;
			var cp = vm.Checkpoint;
			// With no checkpoint, the popup is neither filled nor shown.
			if (cp == null)
				return;
			// The content is rebuilt on every tap, so the popup shows the current checkpoint.
			popview.Content = new ReqFixPopupView(cp);

			var imageButton = sender as Xamarin.Forms.ImageButton;
			await popview.ShowAsync(imageButton);
		}



		public void Concern_Clicked(object sender, System.EventArgs e)
		{
			var presentCps = ViewModels.As<PresentCheckPointsViewModel>();
			var resetFixCp = ViewModels.As<ResetFixCheckpointViewModel>();
			var marker = ((Xamarin.Forms.View)sender).BindingContext.As<ObveDex.Core.Models.AspNetWebApi.DataResultsItems.CheckPointCheckRouteItem.AspNetCheckPointItem>();

			var cp = marker.MapToSimpleCheckpoint();

			var vm = new ErrorReportViewModel(Navigation, resetFixCp, cp, marker);
			// After a successful submit, the present-checkpoints list is rebuilt from its checking
			// items.
			vm.SubmitSuccessfulAction = async () =>
			{
				presentCps.CheckPoints = presentCps.CheckpointsCheckingItems.CheckPoints.MapToCPCheckRouteItemList();
				vm.CheckpointsCheckingItems.CheckPoints.CreateCheckPointCheckRouteItemFromModels();
			};
			// Replacing the binding context rebinds the whole page to this checkpoint's report.
			BindingContext = vm;
		}
	}
}

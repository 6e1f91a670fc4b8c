/*
 * Code-behind for the consumption page: it stores the house-purchase and local-storage services,
 * makes a ConsumptionViewModel the binding context, and builds the XAML. Each time the page
 * appears, it runs two comparison loads on the view model in turn. A load is skipped when the view
 * model's matching done flag is already set.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.ViewModels.FeatureItem;
using ObveDex.Maui.ViewModels.NettoConsumtion;
using ObveDex.Maui.Views;
using ObveDex.Maui.Views.BaseView.HouseProfile.Subscription;

namespace ObveDex.Maui;

[XamlFilePath("Views\\SmartInsights\\ConsumptionPage.xaml")]
public partial class ConsumptionPage : ContentPageBase
{
	#region ctor
	IHousePurchasePaymentProcessProvider _housePurchasePaymentProcessProvider;
	ILocalStorageService _localStorageService;

	public ConsumptionPage(IExpenceBreakdownSubscriptionOptionsPageModal modalPage,
		IFeatureItemApiService featureItemApiService, IHousePurchasePaymentProcessProvider housePurchasePaymentProcessProvider,
		ILocalStorageService localStorageService, ISubPageContext subPageContext, IFeatureItemGroupShareService featureItemGroupShareService)
	{
		InitData(modalPage, housePurchasePaymentProcessProvider,
			localStorageService, subPageContext, featureItemGroupShareService);
	}

	private void InitData(IExpenceBreakdownSubscriptionOptionsPageModal modalPage,
		IHousePurchasePaymentProcessProvider housePurchasePaymentProcessProvider,
		ILocalStorageService localStorageService,ISubPageContext subPageContext,
		IFeatureItemGroupShareService featureItemGroupShareService)
	{
		_localStorageService = localStorageService;
		_housePurchasePaymentProcessProvider = housePurchasePaymentProcessProvider;
		// The view model is created before InitializeComponent, so the XAML elements inherit it as
		// their binding context when they are built.
		BindingContext = new ConsumptionViewModel(Navigation, modalPage, subPageContext, Dispatcher, featureItemGroupShareService);
		InitializeComponent();
	}
	#endregion

	#region methods

	protected async override void OnAppearing()
	{
		base.OnAppearing();
		// The similar-homes forecast is awaited to completion before the previous-month check
		// begins, so the two loads never overlap.
		if (BindingContext is ConsumptionViewModel vm && !vm.LoadCompareForecastDone)
		{
				await vm.LoadCompareForecastSimilarHomes();
		}
		// The binding context is matched again after the first await, so the current context is
		// the one used.
		if (BindingContext is ConsumptionViewModel vmMonth && !vmMonth.LoadCompareResultDone)
		{
			await vmMonth.LoadComparresultPreviousMonth();
		}
	}
	#endregion
}

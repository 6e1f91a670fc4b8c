/*
 * Code-behind for a page bound to an AgreementProposalsViewModel. The constructor gives the view
 * model a reference back to the page. When the page appears, LinkedAgreementId is filled from the
 * id value in the Shell route if it is still unset.
 */
using Microsoft.Maui.Controls;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;
using System.Diagnostics;

namespace ObveDex.Maui;


public partial class AgreementProposalsPage : ContentPageBase
{
    /// <summary>
    /// Returns the same instance as the public ViewModel property below, cast to its own type, and
    /// adds no state of its own.
    /// </summary>
    AgreementProposalsViewModel viewmodel => (AgreementProposalsViewModel)this.ViewModel;   

    private static object AsObject(AgreementProposalsViewModel viewModel) => viewModel;

    public AgreementProposalsViewModel ViewModel { get; }

    public int LinkedAgreementId { get; set; }

    public AgreementProposalsPage(AgreementProposalsViewModel vm)
    {
        System.Diagnostics.Debug.WriteLine("[DEBUG PAGE] Constructor started");

        InitializeComponent();

        // The page reference is set before BindingContext, so the view model already holds it when
        // bindings attach.
        vm.ParentPage = this;

        ViewModel = vm;
        BindingContext = vm;

        System.Diagnostics.Debug.WriteLine("[DEBUG PAGE] Constructor complete, ViewModel bound to BindingContext");
    }

    protected override void OnAppearing()
    {
        System.Diagnostics.Debug.WriteLine("[DEBUG PAGE] OnAppearing called");
        base.OnAppearing();

        // Only an id that is still 0 is read from the route, so a value assigned before the page
        // appears is kept.
        if (LinkedAgreementId == 0)
        {
            // shellArg is only written to the debug log.
            var shellArg = Shell.Current.CurrentItem?.CurrentItem?.CurrentItem?.BindingContext;
            System.Diagnostics.Debug.WriteLine($"[DEBUG PAGE] Inkommande context = {shellArg?.GetType().FullName}");

            if (Shell.Current.CurrentState.Location.ToString().Contains("id="))
            {
                // The location must split on '=' into exactly two parts. '//proposals?id=42' gives
                // 42, while 'id=4&x=1' gives three parts and leaves the id at 0.
                var parts = Shell.Current.CurrentState.Location.ToString().Split('=');
                if (parts.Length == 2 && int.TryParse(parts[1], out var parsedId))
                {
                    LinkedAgreementId = parsedId;
                    System.Diagnostics.Debug.WriteLine($"[DEBUG PAGE] Parsed id from route = {LinkedAgreementId}");
                }
            }
        }

        System.Diagnostics.Debug.WriteLine($"[DEBUG PAGE] LinkedAgreementId before TryInitializeAsync = {LinkedAgreementId}");

    }
}

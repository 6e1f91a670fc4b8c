/*
 * Click handlers for the error report page: some buttons show or hide collapsible help and
 * instruction panels, and others set the report response type on the page's ErrorReportViewModel
 * binding context. Each handler that touches the view model first checks IsBusy and does nothing
 * unless it is exactly false.
 */
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.Views;
using ObveDex.Maui.ViewModels;
using System.Diagnostics.CodeAnalysis;

namespace ObveDex.Maui;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ErrorReportPage : ContentPageBase
{
    #region Help

    private void HelpButton_Clicked(object sender, EventArgs e)
    {
        // Each click flips the panel, so expanded becomes collapsed and collapsed becomes
        // expanded.
        pcollapseHelp.IsExpanded = pcollapseHelp.IsExpanded ? false : true;
    }

    #endregion

    #region Error report options

    private void ErrorReportResponseTypeInstructionButton_Clicked(object sender, EventArgs e)
    {
        pcollapseResponseTypeInstruction.IsExpanded = pcollapseResponseTypeInstruction.IsExpanded ? false : true;
    }

    [SuppressMessage("Maintainability", "CA1508:Unused state check", Justification = "OK")]
    private void FriendsAndFamilyErrorReportSelectButton_Clicked(object? sender, EventArgs e)
    {
        // Comparing with false covers two cases in one return: a failed cast gives a null IsBusy,
        // and null != false is true, as is a busy true. Past this line the context is a non-busy
        // ErrorReportViewModel, so the next line can use the null-forgiving operator.
        if ((BindingContext as ErrorReportViewModel)?.IsBusy != false) return;

        (BindingContext as ErrorReportViewModel)!.CurrentResponseType = ErrorReportType.FriendsAndFamily;
    }

    [SuppressMessage("Maintainability", "CA1508:Unused state check", Justification = "OK")]
    private void CustomErrorReportSelectButton_Clicked(object? sender, EventArgs e)
    {
        if ((BindingContext as ErrorReportViewModel)?.IsBusy != false) return;

        (BindingContext as ErrorReportViewModel)!.CurrentResponseType = ErrorReportType.Custom;
    }

    [SuppressMessage("Maintainability", "CA1508:Unused state check", Justification = "OK")]
    private void MyErrorReportsSelectButton_Clicked(object? sender, EventArgs e)
    {
        if ((BindingContext as ErrorReportViewModel)?.IsBusy != false) return;

        (BindingContext as ErrorReportViewModel)!.CurrentResponseType = ErrorReportType.Mine;
    }

    #endregion

    #region Exposable options

    private void ShowAdditionalInfoRemindersButton_Clicked(object sender, EventArgs e)
    {
        pcollapseAdditionalInfoReminders.IsExpanded = pcollapseAdditionalInfoReminders.IsExpanded ? false : true;
    }

    #endregion

    #region Urgency

    private void UrgencyInstructionButton_Clicked(object sender, EventArgs e)
    {
        pcollapseUrgencyInstructions.IsExpanded = pcollapseUrgencyInstructions.IsExpanded ? false : true;
    }

    #endregion

    #region Set errors

    private void ViewPreviewPdfButton_Clicked(object sender, EventArgs e)
    {
        // Shows or hides the set errors PDF preview panel.
        pcollapseSetErrorsPdf.IsExpanded = pcollapseSetErrorsPdf.IsExpanded ? false : true;
    }

    private void AddSetErrorsFromCameraButton_Clicked(object sender, EventArgs e)
    {
        // This is the same guard as in the select handlers, so IsLoading is set only on a non-busy
        // ErrorReportViewModel.
        if ((BindingContext as ErrorReportViewModel)?.IsBusy != false) return;



        ((BindingContext as ErrorReportViewModel)!). IsLoading = true;

        ((BindingContext as ErrorReportViewModel)!).IsLoading = false;
    }

    #endregion
}

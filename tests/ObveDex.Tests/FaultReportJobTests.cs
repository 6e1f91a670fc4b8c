/*
 * Job tests of fault reporting on the shared logged-in app. Each test opens the report page
 * through the Shell, walks the option tree by title, and sends the report. One test fills in the
 * form, with a photo and a position chosen on the map picker, and checks the answer alert. The
 * theory checks what the phone prints for faults that the app does not take.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>Job: report a fault through the option tree, with contact details, a photo and a position; or be offered the
/// phone number or web page where the fault can't be reported in the app.</summary>
[Collection("Logged-in app")]
public class FaultReportJobTests(LoggedInApp app)
{
    static Shell Shell => (Shell)AppPlatformSetup.MainPage;

    /// <summary>
    /// Navigates to the report route, takes the view model from the page's binding context, and
    /// then picks each option by title in turn. Single fails when a title is missing or appears
    /// twice.
    /// </summary>
    ErrorReportViewModel Open(params string[] choices)
    {
        app.Run(async () => await Shell.GoToAsync("ErrorReports"));
        var report = (ErrorReportViewModel)Shell.CurrentPage.BindingContext;
        foreach (var choice in choices)
            Choose(report, choice);
        return report;
    }

    void Choose(ErrorReportViewModel report, string choice) =>
        app.Run(() => report.SelectInsideNetErrorOptionCommand.Execute(report.InsideNetErrorOption.Options.Single(x => x.Title == choice)));

    [Fact]
    public void A_fault_at_my_address_is_sent_with_contact_details_a_photo_and_a_position_and_the_answer_shown()
    {
        // Alerts are closed first so that the single alert asserted below is this report's answer.
        AppPlatformSetup.CloseAlerts();
        var report = Open("Villa Björkvägen", "El", "Strömmen är borta");
        Assert.Equal(3, report.CurrentErrorOption.Checkpoints.Count);
        // Removing the last chosen option steps back one level, so that a different fault can be
        // chosen.
        app.Run(() => report.RemoveErrorOptionCommand.Execute(report.SelectedErrorOptions.Last()));
        Choose(report, "Skadat elskåp eller ledning på tomten");
        Assert.Equal(ErrorReportType.FormWithPhotoGps, report.CurrentResponseType);

        app.Run(() => report.PickPhotoCommand.Execute(null));
        app.Run(() => report.PositionCommand.Execute(null));
        // The position command opens the map picker page. Its view model selects the map's centre,
        // which is later checked as the report's coordinates.
        var picker = (MapPositionPickerViewModel)Shell.CurrentPage.BindingContext;
        app.Run(() => picker.CurrentMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Location(64.76, 20.97), Distance.FromMeters(200))));
        app.Run(() => picker.SelectPositionCommand.Execute(null));
        app.Run(() =>
        {
            report.ErrorReportFormItem.Description = "Elskåpet vid infarten är påkört.";
            report.ErrorReportFormItem.Phone.Value = "070-1234567";
        });
        app.Run(() => report.ErrorReportCommand.Execute(null));

        Assert.True(report.ErrorReportFormItem.HasPhoto && report.ErrorReportFormItem.Attachment.Length > 0);
        Assert.Equal((64.76, 20.97), (report.ErrorReportFormItem.Latitude, report.ErrorReportFormItem.Longitude));
        var (title, message) = Assert.Single(AppPlatformSetup.Alerts);
        Assert.Equal("Tack för din anmälan", title);
        Assert.Matches(@"^Ditt ärende har nummer FA\d+\. Vi hör av oss på 070-1234567", message);
        Assert.IsNotType<ErrorReportPage>(Shell.CurrentPage);
        // The alert is closed again so that the next test in the collection starts without it.
        AppPlatformSetup.CloseAlerts();
    }

    [Theory]
    [InlineData("El", "Fråga om min elmätare", "[phone] calls 0910-77 00 00")]
    [InlineData("Produktion", "Min växelriktare visar fel", "[browser] opens https://www.example.se/solceller")]
    public void A_fault_that_cannot_be_reported_in_the_app_offers_the_phone_number_or_the_web_page(string service, string fault, string opened)
    {
        var report = Open("Villa Björkvägen", service, fault);

        Assert.Contains(opened, app.Printed(() => report.ErrorReportCommand.Execute(null)));
        // Cancelling leaves the report, because every test in the collection shares the app.
        app.Run(() => report.CancelCommand.Execute(null));
    }
}

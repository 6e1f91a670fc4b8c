/*
 * Walks ErrorReportViewModel through a two-level fault option tree served by a generated fake. It
 * checks the form reached at the leaf, and what sending that form does. Load builds the view model
 * with a get service where only GetErrorOptionsLannoZaNetAsync returns the tree, then calls
 * OnInitialize before any test reads it. Choosing options pushes them onto SelectedErrorOptions
 * and undoing removes the last one. A filled form goes to a fake send service whose recorded calls
 * the second test reads.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Core.Models.AppItems;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>The fault report's walk through the option tree, and what a filled-in form sends.</summary>
public class AppErrorReportTests
{
    /// <summary>
    /// The root question leads to one facility option with group id G1. That option leads to one
    /// leaf whose report type is Form and which carries a contact.
    /// </summary>
    static ErrorOptionItem Tree() => new()
    {
        Question = "Var finns problemet?",
        Options =
        [
            new()
            {
                Title = "Storgatan 1", GroupId = "G1", Question = "Vad gäller problemet?",
                Options = [new() { Title = "Strömmen är borta", ErrorReport = new ErrorReportItem { Type = ErrorReportType.Form, Contact = "kundservice" } }]
            }
        ]
    };

    static ErrorReportViewModel Load(ISendErrorReportService send = null)
    {
        AppPlatformSetup.Init();
        // The fake answers by method name, so every call except GetErrorOptionsLannoZaNetAsync
        // returns null.
        var vm = new ErrorReportViewModel(AppServiceFake<IGetErrorReportService>.Create((method, _) => method == nameof(IGetErrorReportService.GetErrorOptionsLannoZaNetAsync) ? Tree() : null), send);
        vm.OnInitialize();
        return vm;
    }

    [Fact]
    public void Choosing_down_to_a_leaf_opens_its_form_and_undoing_steps_back_up_to_the_roots()
    {
        var vm = Load();
        Assert.True(vm.IsOptionsVisible); // the grid's tree shows, though other places gave none
        var root = vm.InsideNetErrorOption;
        var facility = root.Options.Single();

        // The facility is chosen before its leaf, and reaching the leaf opens the leaf's form.
        vm.SelectInsideNetErrorOptionCommand.Execute(facility);
        vm.SelectInsideNetErrorOptionCommand.Execute(facility.Options.Single());

        Assert.Equal(ErrorReportType.Form, vm.CurrentResponseType);
        Assert.NotNull(vm.ErrorReportFormItem);
        Assert.False(vm.IsOptionsVisible);
        // The earlier step is disabled and only the latest choice stays enabled.
        Assert.Equal([true, false], vm.SelectedErrorOptions.Select(x => x.IsDisabled));

        // Undoing the leaf clears the response type and the form, and makes the leaf's parent the
        // current inside-net option again.
        vm.RemoveErrorOptionCommand.Execute(vm.SelectedErrorOptions.Last());
        Assert.Null(vm.CurrentResponseType);
        Assert.Null(vm.ErrorReportFormItem);
        Assert.Same(facility, vm.InsideNetErrorOption);

        // Undoing the facility empties the selection, which hides it, and returns both the
        // inside-net and current options to the root.
        vm.RemoveErrorOptionCommand.Execute(vm.SelectedErrorOptions.Last());
        Assert.False(vm.IsSelectedOptionsVisible);
        Assert.Same(root, vm.InsideNetErrorOption);
        Assert.Same(root, vm.CurrentErrorOption); // the undone choice's checkpoints go
    }

    [Theory]
    [InlineData("", false)]
    [InlineData("070-123 45 67", true)]
    public void The_form_is_sent_with_its_path_and_facility_only_with_a_phone_number(string phone, bool sent)
    {
        // Every send returns a failed response with a header and a message, which the test expects
        // to see as an alert. The out fake records each call's arguments.
        var send = AppServiceFake<ISendErrorReportService>.Create((_, _) => new ErrorReportResponseItem { IsSuccess = false, StatusHeaderMessage = "Fel", StatusMessage = "Försök igen" }, out var fake);
        var vm = Load(send);
        var facility = vm.InsideNetErrorOption.Options.Single();
        vm.SelectInsideNetErrorOptionCommand.Execute(facility);
        vm.SelectInsideNetErrorOptionCommand.Execute(facility.Options.Single());
        vm.ErrorReportFormItem.Phone.Value = phone;
        vm.ErrorReportFormItem.Description = "Mörkt i hela huset";

        // An empty phone number shows a warning and sends nothing, while a filled one leads to
        // exactly one call.
        vm.ErrorReportCommand.Execute(null);

        Assert.Equal(!sent, vm.ShowWarning);
        Assert.Equal(sent ? 1 : 0, fake.Calls.Count);
        if (sent)
        {
            // The error flow lists the chosen option titles from the facility down to the leaf.
            // The group id comes from the facility and the contact from the leaf's report.
            var item = (SendErrorReportItem)fake.Calls[0].Args[0];
            Assert.Equal(["Storgatan 1", "Strömmen är borta"], item.Errorflow);
            Assert.Equal(("G1", phone, "kundservice", "Mörkt i hela huset"), (item.GroupId, item.Phone, item.Contact, item.Description));
            Assert.Contains(("Fel", "Försök igen"), AppPlatformSetup.Alerts);
        }
    }
}

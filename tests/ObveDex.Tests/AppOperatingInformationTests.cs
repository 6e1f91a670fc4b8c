/*
 * Checks that tapping an outage message opens it, hides its box view and clears its unseen flag. A
 * second tap on the same item closes it and shows the box view again. Across both taps the seen
 * mark reaches the service exactly once, with the item's Id.
 */
using ObveDex.Core.Interfaces.Services;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>Opening and closing an outage message on the Driftinfo tab.</summary>
public class AppOperatingInformationTests
{
    [Fact]
    public void Opening_a_message_marks_it_seen_once_and_a_second_tap_closes_it()
    {
        AppPlatformSetup.Init();
        // A fake with no answer only records calls, so the assertion can count
        // MarkOperatingInfoAsSeen calls; the second dependency is passed as null.
        var vm = new OperatingInformationViewModel(AppServiceFake<IOperatingInfoService>.Create(null, out var service), null);
        var item = new OperatingInformationItemViewModel { Id = 31, IsUnseen = true };

        vm.OperatingInfoIsOpenedCommand.Execute(item);
        Assert.Equal((true, false, false), (item.IsOperatingInformationSelected, item.BoxViewVisible, item.IsUnseen));

        vm.OperatingInfoIsOpenedCommand.Execute(item);
        Assert.Equal((false, true), (item.IsOperatingInformationSelected, item.BoxViewVisible));
        // One entry after two taps: the second tap, on an item that is already seen, must not mark
        // it again.
        Assert.Equal([(nameof(IOperatingInfoService.MarkOperatingInfoAsSeen), 31)], service.Calls.Select(c => (c.Method, (int)c.Args[0])));
    }
}

/*
 * Checks the limits popup's accept command. With a valid lower limit, upper limit or both,
 * ShowPopupAsync's task completes with a LimitValue holding the entered strings. With a
 * non-numeric, out-of-range or crossed pair, or both empty, the popup stays open.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Views;
using ObveDex.Maui;
using ObveDex.Maui.Controls.CustomPopups;
using ObveDex.Maui.Resources;

namespace ObveDex.Tests;

/// <summary>The monitor's limits popup: what it accepts, what it refuses and what it closes with.</summary>
public class AppLimitsPopupTests
{
    [Theory]
    [InlineData("5", "10", true)]
    [InlineData("", "10", true)]
    [InlineData("abc", "", false)]
    [InlineData("1", "", false)]
    [InlineData("", "1000", false)]
    [InlineData("10", "5", false)]
    [InlineData("", "", false)]
    public async Task Accept_closes_with_the_limits_only_when_they_are_valid(string lower, string upper, bool closes)
    {
        AppPlatformSetup.Init();
        var popup = new PopupViewWithLimits();
        var shown = new ContentPage().ShowPopupAsync(popup);
        popup.ViewModel.LowerVal.Value = lower;
        popup.ViewModel.UpperVal.Value = upper;

        popup.ViewModel.ButtonClickedCommand.Execute(null);

        // The task is checked without awaiting, so closing must complete it within Execute.
        Assert.Equal(closes, shown.IsCompleted);
        if (closes)
        {
            var limits = Assert.IsType<LimitValue>(await shown);
            Assert.Equal((lower, upper), (limits.LowerVal, limits.UpperVal));
        }
        else
        {
            // When the popup stays open, at least one validation fails or the error shows.
            Assert.False(popup.ViewModel.LowerVal.IsValid && popup.ViewModel.UpperVal.IsValid && !popup.ViewModel.ShowError);
        }
    }

    [Fact]
    public void Accept_with_no_limit_asks_for_one()
    {
        AppPlatformSetup.Init();
        var viewModel = new PopupViewWithLimits().ViewModel;

        viewModel.ButtonClickedCommand.Execute(null);

        Assert.True(viewModel.ShowError);
        Assert.Equal(Strings.Monitor_Modal_Value_Error, viewModel.ErrorText);
    }
}

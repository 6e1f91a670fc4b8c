using Microsoft.Maui.Controls;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui;
using ObveDex.Maui.ViewModels;

namespace ObveDex.Tests;

/// <summary>The spot-price page against the backend stand-in: the hours of yesterday, today and tomorrow, and the
/// jump to the cheapest and the most expensive hour.</summary>
[Collection("Backend")]
public class AppSpotPriceTests
{
    [Fact]
    public Task A_day_shows_its_hours_and_the_page_jumps_to_its_cheapest_and_dearest_hour() => AppSession.OnUiThread(async () =>
    {
        await AppSession.LoginAsync();
        var page = AppSession.Get<SpotPricePage>();
        var spot = (SpotPriceViewModel)page.BindingContext;
        spot.OnAppearing();
        // Waits for a full day of 24 hours and for the view model to stop being busy, so the day
        // items exist before they are looked up.
        await AppSession.Until(() => spot.SpotHourViewItems.Count == 24 && !spot.IsBusy);
        SpotDayViewItem Day(SpotDayType type) => spot.SpotDayViewItems.Single(x => x.SpotDayType == type);

        spot.ChangeSpotDayCommand.Execute(Day(SpotDayType.Yesterday));
        // Changing the day reloads the hours; the labels are only checked once every hour belongs
        // to yesterday.
        await AppSession.Until(() => spot.SpotHourViewItems.All(x => x.Date?.Date == DateTime.Today.AddDays(-1)));
        var (day, hour) = (page.FindByName<Label>("CurrentChartDayLabel"), page.FindByName<Label>("CurrentChartHourLabel"));
        spot.MinValuePressedCommand.Execute(null);
        // "Igår" is the label for yesterday's day, and the hour label shows the lowest item's
        // hour.
        Assert.Equal(("Igår", spot.LowestValueItem.Hour), (day.Text, hour.Text));
        spot.MaxValuePressedCommand.Execute(null);
        Assert.Equal(spot.HighestValueItem.Hour, hour.Text);

        spot.ChangeSpotDayCommand.Execute(Day(SpotDayType.Tomorrow));
        // When tomorrow's prices are missing, the coffee animation shows instead of an empty
        // state.
        Assert.Equal(!spot.TomorrowPricesAvailable, spot.ShowCoffeLottie);
        Assert.False(spot.ShowEmptyState);
    });
}

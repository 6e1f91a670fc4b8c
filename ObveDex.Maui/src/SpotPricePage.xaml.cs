/*
 * Code-behind for the spot price chart page. The view model raises events for the maximum, minimum
 * and day-change buttons. The handlers find a ChartValueItem among the chart's entries, move the
 * slider to its Tag, redraw the chart and refresh the day, hour, value and colour labels through
 * SetChartLabels. On navigation the slider jumps to the item for the current hour, and touching
 * the chart updates the labels for the chart's current item.
 */
using System.Linq;
using Microsoft.Maui.Devices;
using SkiaSharp.Views.Maui;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Controls.Charts;
using ObveDex.Maui.Helpers;
using ObveDex.Maui.Resources;
using ObveDex.Maui.Views;

namespace ObveDex.Maui;

public partial class SpotPricePage : ContentPageBase
{
    public SpotPricePage(SpotPriceViewModel viewModel)
    {
        InitializeComponent();
        BindableLayout.SetItemTemplate(SpotDaysLayout, CreateSpotDayTemplate());
        BindingContext = viewModel;
        viewModel.MaxValuePressed += MaxValuePressed;
        viewModel.MinValuePressed += MinValuePressed;
        viewModel.ChangeSpotDayPressed += ChangeSpotDayPressed;
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
        SetSliderToCurrentTime();
    }

    private void SpotPriceChart_Touch(object sender, SKTouchEventArgs e)
    {
        // On iOS the scroll view is turned off while the touch is handled. The check below turns
        // it back on for every platform.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            scroll.IsEnabled = false;
        }

        SetChartLabels(SpotPriceChart?.CurrentChartItem);

        if (!scroll.IsEnabled)
        {
            scroll.IsEnabled = true;
        }
    }

    private void SetSliderToCurrentTime()
    {
        var currentTime = DateTime.Now;
        // Matches on both the calendar date and the hour. If no item covers the current hour, tag
        // stays null and nothing moves.
        var currentItem = SpotPriceChart?.ChartEntries?
            .SelectMany(entry => entry.Items)
            .Where(item => item.Date.HasValue
                           && item.Date.Value.Date == currentTime.Date
                           && item.Date.Value.Hour == currentTime.Hour)
            .FirstOrDefault();

        var tag = currentItem?.Tag?.ToString();
        if (tag != null)
        {
            SpotPriceChart.MoveSliderToTag(tag);
            SpotPriceChart.InvalidateSurface();
            SetChartLabels(currentItem);
        }
    }

    private void MaxValuePressed(object sender)
    {
        // OrderByDescending is stable, so when values are equal the earliest maximum in entry
        // order wins.
        var maxItem = SpotPriceChart?.ChartEntries?
            .SelectMany(entry => entry.Items)
            .OrderByDescending(item => item.Value)
            .FirstOrDefault();

        var tag = maxItem?.Tag?.ToString();
        if (tag != null)
        {
            SpotPriceChart.MoveSliderToTag(tag);
            SpotPriceChart.InvalidateSurface();
            SetChartLabels(maxItem);
        }
    }

    private void MinValuePressed(object sender)
    {
        var minItem = SpotPriceChart?.ChartEntries?
            .SelectMany(entry => entry.Items)
            .OrderBy(item => item.Value)
            .FirstOrDefault();

        var tag = minItem?.Tag?.ToString();
        if (tag != null)
        {
            SpotPriceChart.MoveSliderToTag(tag);
            SpotPriceChart.InvalidateSurface();
            SetChartLabels(minItem);
        }
    }

    private void ChangeSpotDayPressed(object sender)
    {
        // Only the hour is compared with the chart's current item, so the first item in entry
        // order with that hour is taken. The slider is not moved here.
        var sameHourItem = SpotPriceChart?.ChartEntries?
            .SelectMany(entry => entry.Items)
            .Where(IsSameHourAsCurrentChartItem)
            .FirstOrDefault();

        SetChartLabels(sameHourItem);
    }

    private bool IsSameHourAsCurrentChartItem(ChartValueItem item)
    {
        // This is false when either date is missing, because an int compared with a null int? is
        // false.
        return item.Date.HasValue
               && item.Date.Value.Hour == SpotPriceChart?.CurrentChartItem?.Date?.Hour;
    }

    private void SetChartLabels(ChartValueItem? chartItem)
    {
        // An item without a label is ignored, and the previous label texts stay.
        if (chartItem?.Label == null)
        {
            return;
        }

        // The indicator colour is derived from all chart entries and this item's value.
        CurrentDayBorderColor.BackgroundColor =
            ColorGraphHelper.GetIndicatorColor(SpotPriceChart?.ChartEntries?.ToList(), chartItem.Value);

        var hourText = ConvertHourToString(chartItem.Label);
        var today = DateTime.Now.Date;
        CurrentChartHourLabel.Text = hourText;

        // Only the date parts are compared with today: a later date reads as tomorrow, an earlier
        // one as yesterday.
        if (chartItem.Date.Value.Date > today)
        {
            CurrentChartDayLabel.Text = Strings.Gen_Tomorrow;
        }
        else if (chartItem.Date.Value.Date < today)
        {
            CurrentChartDayLabel.Text = Strings.Gen_Yesterday;
        }
        else
        {
            CurrentChartDayLabel.Text = Strings.Gen_Today;
        }

        CurrentChartValueLabel.Text = chartItem.HiddenValue;
    }

    private string ConvertHourToString(string originalHourString)
    {
        // The label must parse as an integer hour. The range ends at the next hour, and 23 wraps
        // to 0. For example, "7" gives "7-08", "14" gives "14-15" and "23" gives "23-00".
        var hour = int.Parse(originalHourString);
        var nextHour = hour + 1 == 24 ? 0 : hour + 1;

        if (nextHour < 10)
        {
            return originalHourString + "-0" + nextHour;
        }

        return originalHourString + "-" + nextHour;
    }
}

/*
 * Builds a sortable consumption table from ItemsSource: a fixed header row with one tappable title
 * per visible column, a scrollable body with one striped row per item, and an optional footer of
 * totals. Init rebuilds the whole Content on each call, and it is called when ItemsSource changes
 * and when a header's sort command runs. The columns shown depend on which of El, Prod and Fjarr
 * any item fills in. SortOptions is the shared state: SetFallbackSortOption repairs it first,
 * SortList orders rows by it, and GetTitleView reads it for the arrow and for the next command's
 * parameter. Each row's cells are hidden from accessibility, and a transparent overlay spanning
 * the row carries the spoken text instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ObveDex.Controls;
using ObveDex.Core;
using ObveDex.Resources;
using ObveDex.ViewModels;
using Xamarin.Forms;

namespace ObveDex
{
    /// <summary>
    /// A ContentView that replaces its own Content with a freshly built grid each time Init runs.
    /// </summary>
    public class ConsumptionTableControl : ContentView
    {
        /// <summary>
        /// Backing field for SortCommand, created on first access and reused after that.
        /// </summary>
        private ICommand sortCommand;

        /// <summary>
        /// Builds nothing by itself; Content is first set by Init when ItemsSource is assigned.
        /// </summary>
        public ConsumptionTableControl()
        {
        }

        /// <summary>
        /// Rebuilds the table from ItemsSource, SortOptions and Period. Period is dereferenced
        /// without a null check, so it must be set before ItemsSource triggers a build. SortOptions
        /// must also be set before a sort command triggers one.
        /// </summary>
        private void Init()
        {
            // With a null ItemsSource, the null-conditional yields null, and `?? true` turns that
            // into true. An empty collection makes Any false, which is negated to true. Either way
            // the table is cleared rather than built.
            if (!ItemsSource?.Any() ?? true)
            {
                Content = null;
                return;
            }

            // A column is present when at least one item has a non-empty value for it. For
            // example, two items with El "3" and "" still show the El column.
            var isElSelected = !ItemsSource.All(x => string.IsNullOrEmpty(x.El));
            var isProdSelected = !ItemsSource.All(x => string.IsNullOrEmpty(x.Prod));
            var isFjarrSelected = !ItemsSource.All(x => string.IsNullOrEmpty(x.Fjarr));
            // The meter column only appears when El is the sole energy column. With Prod or Fjarr
            // present it is dropped.
            var isMeterVisible = isElSelected && !isProdSelected && !isFjarrSelected;
            // Counts the visible columns, with the trailing + 1 for the date column. El alone
            // gives El and meter, so 2 + 1 = 3. El with Prod gives 2 + 1 = 3, because the meter is
            // then off. This number is only used in the header accessibility text.
            var numberOfColumns = new List<bool>
                                  {
                                      isElSelected,
                                      isProdSelected,
                                      isFjarrSelected,
                                      isMeterVisible,
                                  }
                                 .Count(x => x) + 1;

            // Must run before any header or row is built, because GetTitleView and SortList both
            // read SortOptions.SortType.
            SetFallbackSortOption(isElSelected, isProdSelected, isFjarrSelected, isMeterVisible);

            // The header and footer are separate grids. The header's column definitions are later
            // reused by the body grid.
            var headerGrid = new Grid
                             {
                                 ColumnSpacing = 0,
                             };

            var footerGrid = new Grid
                             {
                                 ColumnSpacing = 0,
                             };

            // Day periods label the first column as a time rather than a date. The index passed is
            // 0 because the date column is always first.
            var dateStack = GetTitleView(Period.PeriodType == Core.Models.Enums.PeriodType.Day ? Strings.Gen_Time : Strings.Gen_Date, Color.White, TableTitleType.Date, numberOfColumns, 0);
            dateStack.SetValue(Grid.ColumnProperty, 0);
            // The header date column starts as Star. It is shrunk to Auto further down when there
            // are more than three columns.
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition
                                             {
                                                 Width = GridLength.Star,
                                             });
            headerGrid.Children.Add(dateStack);

            // The footer's first cell holds the bold sum label. It is later bound to a date cell's
            // width so it lines up with the body.
            var dateFooterStack = GetFooterView(Strings.Sum, true);
            dateFooterStack.SetValue(Grid.ColumnProperty, 0);
            // The footer date column is Auto, unlike the Star header column.
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition
                                             {
                                                 Width = GridLength.Auto,
                                             });
            footerGrid.Children.Add(dateFooterStack);
            // Collects the per-column total phrases appended below. The result is attached to the
            // footer's date cell near the end of Init.
            var accessibilityFooterText = HelpTextStrings.ConsumptionTableFooter;

            if (isElSelected)
            {
                // The current header column count is both this title's column index and the index
                // passed for its "position of count" help text.
                var elStack = GetTitleView(Strings.Gen_El, Color.FromHex("#00a9e0"), TableTitleType.El, numberOfColumns, headerGrid.ColumnDefinitions.Count);
                elStack.SetValue(Grid.ColumnProperty, headerGrid.ColumnDefinitions.Count);
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition
                                                 {
                                                     Width = GridLength.Star,
                                                 });
                headerGrid.Children.Add(elStack);

                // If every item's El equals the no-data string, the total shows that string.
                // Otherwise the numeric ActualElValue fields are summed. The El total uses plain
                // ToString, whereas Prod and Fjarr pass through ToReadableString.
                var sum = !ItemsSource.All(x => x.El == Strings.Gen_No_Data)
                              ? ItemsSource?.Sum(x => x.ActualElValue).ToString()
                              : Strings.Gen_No_Data;
                // " kWh" is appended in both branches, so a no-data total reads as the no-data
                // text followed by kWh.
                var elStat = GetFooterView($"{sum} kWh");
                // The footer cell goes into the next free footer column, keeping footer columns in
                // the same order as header columns.
                elStat.SetValue(Grid.ColumnProperty, footerGrid.ColumnDefinitions.Count());
                footerGrid.ColumnDefinitions.Add(new ColumnDefinition
                                                 {
                                                     Width = GridLength.Star,
                                                 });
                footerGrid.Children.Add(elStat);
                var elFooterText = string.Format(HelpTextStrings.TotalConsumptionEl, sum);
                // The total cell itself is silent; its phrase is spoken as part of the footer's
                // date cell instead.
                AutomationProperties.SetIsInAccessibleTree(elStat, false);
                accessibilityFooterText += elFooterText;
            }

            if (isProdSelected)
            {
                // Same pattern as El: the title, a footer total and an accessibility phrase,
                // placed in the next column.
                var prodStack = GetTitleView(Strings.Gen_Short_Produktion, Color.FromHex("#a7a8aa"), TableTitleType.Prod, numberOfColumns, headerGrid.ColumnDefinitions.Count);
                prodStack.SetValue(Grid.ColumnProperty, headerGrid.ColumnDefinitions.Count);
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition
                                                 {
                                                     Width = GridLength.Star,
                                                 });
                headerGrid.Children.Add(prodStack);

                // Unlike the El total, this sum goes through ToReadableString before display.
                var sum = !ItemsSource.All(x => x.Prod == Strings.Gen_No_Data)
                              ? ItemsSource?.Sum(x => x.ActualProdValue).ToString().ToReadableString()
                              : Strings.Gen_No_Data;
                var prodStat = GetFooterView($"{sum} kWh");
                prodStat.SetValue(Grid.ColumnProperty, footerGrid.ColumnDefinitions.Count());
                footerGrid.ColumnDefinitions.Add(new ColumnDefinition
                                                 {
                                                     Width = GridLength.Star,
                                                 });
                footerGrid.Children.Add(prodStat);
                var prodFooterText = string.Format(HelpTextStrings.TotalProductionEl, sum);
                AutomationProperties.SetIsInAccessibleTree(prodStat, false);
                accessibilityFooterText += prodFooterText;
            }

            // Fjarr is added after Prod, so when all three are shown it is the last header column.
            if (isFjarrSelected)
            {
                var fjarrStack = GetTitleView(Strings.Gen_Short_Fjarrvarme, Color.FromHex("#f4633a"), TableTitleType.Fjarr, numberOfColumns, headerGrid.ColumnDefinitions.Count);
                fjarrStack.SetValue(Grid.ColumnProperty, headerGrid.ColumnDefinitions.Count);
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition
                                                 {
                                                     Width = GridLength.Star,
                                                 });
                headerGrid.Children.Add(fjarrStack);
                // All-no-data gives the no-data text; otherwise the ActualFjarrValue sum is
                // formatted with ToReadableString.
                var sum = !ItemsSource.All(x => x.Fjarr == Strings.Gen_No_Data) ? ItemsSource?.Sum(x => x.ActualFjarrValue).ToString().ToReadableString() : Strings.Gen_No_Data;
                var fjarrStat = GetFooterView($"{sum} kWh");
                fjarrStat.SetValue(Grid.ColumnProperty, footerGrid.ColumnDefinitions.Count());
                footerGrid.ColumnDefinitions.Add(new ColumnDefinition
                                                 {
                                                     Width = GridLength.Star,
                                                 });
                footerGrid.Children.Add(fjarrStat);
                var fjarrFooterText = string.Format(HelpTextStrings.TotalConsumptionFjarr, sum);
                AutomationProperties.SetIsInAccessibleTree(fjarrStat, false);
                accessibilityFooterText += fjarrFooterText;
            }

            // The meter column has a title but no total. Its footer cell is empty and adds nothing
            // to the accessibility text.
            if (isMeterVisible)
            {
                var elMeterStack = GetTitleView(Strings.Gen_Short_Meter, Color.White, TableTitleType.ElMeter, numberOfColumns, headerGrid.ColumnDefinitions.Count);
                elMeterStack.SetValue(Grid.ColumnProperty, headerGrid.ColumnDefinitions.Count);
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition
                                                 {
                                                     Width = GridLength.Star,
                                                 });
                headerGrid.Children.Add(elMeterStack);

                // An empty footer cell keeps the footer's column count equal to the header's.
                var elMeterStat = GetFooterView(string.Empty);
                elMeterStat.SetValue(Grid.ColumnProperty, footerGrid.ColumnDefinitions.Count());
                footerGrid.ColumnDefinitions.Add(new ColumnDefinition
                                                 {
                                                     Width = GridLength.Star,
                                                 });
                footerGrid.Children.Add(elMeterStat);
            }



            // The date footer cell is the one footer element left in the accessibility tree. It
            // carries the combined totals text.
            AutomationProperties.SetIsInAccessibleTree(dateFooterStack, true);
            // Only the all-three case exceeds three columns: date + El + Prod + Fjarr = 4. El plus
            // meter, or any pair, gives 3. In that case the date column shrinks to its content.
            if (headerGrid.ColumnDefinitions.Count > 3)
            {
                headerGrid.ColumnDefinitions.FirstOrDefault().Width = GridLength.Auto;
                footerGrid.ColumnDefinitions.FirstOrDefault().Width = GridLength.Auto;
                // When sorting by Fjarr in the four-column layout, the last header column is
                // Fjarr, and it becomes Auto to fit the title with its arrow.
                if (isFjarrSelected && SortOptions.SortType == TableTitleType.Fjarr)
                {
                    headerGrid.ColumnDefinitions.LastOrDefault().Width = GridLength.Auto;
                }
            }

            // The body grid takes the header grid's ColumnDefinitions after all the width changes
            // above, so body columns use the same widths as the titles.
            var grid = new Grid
                       {
                           RowSpacing = 0,
                           ColumnSpacing = 0,
                           ColumnDefinitions = headerGrid.ColumnDefinitions,
                       };

            // Rows are built in the order given by the current SortOptions.
            var orderedList = SortList();

            // Builds one Auto-height grid row per item, at the same row index as its position in
            // the sorted sequence.
            for (var row = 0; row < orderedList.Count(); ++row)
            {
                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto,
                });
                // Advances after each visible cell, in the same El, Prod, Fjarr, meter order used
                // for the headers, so each cell lands under its title.
                var currentColumn = 0;

                var item = orderedList.ElementAt(row);
                // The row index picks the stripe colour in GetItemView.
                var dateStackView = GetItemView(item.Date, currentColumn, row, TextAlignment.Start);
                dateStackView.SetValue(Grid.ColumnProperty, currentColumn);
                dateStackView.SetValue(Grid.RowProperty, row);
                grid.Children.Add(dateStackView);
                // The spoken date comes from ActualDate in day/month/year form, not from the
                // displayed Date text.
                var rowAccessibilityText = string.Format(HelpTextStrings.ConsumptionTableDate, item.ActualDate.ToString("dd/MM/yyyy"));
                AutomationProperties.SetIsInAccessibleTree(dateStackView, false);
                // Width syncing between the date header and the date cells. If a row's date text
                // is longer than the header title plus 2 characters, the header follows that
                // cell's width; otherwise the cell follows the header. With a 4-character title,
                // texts of 7 or more characters drive the header. Each qualifying row rebinds the
                // header, so the last one wins.
                if (item.Date.Length > Strings.Gen_Date.Length + 2)
                {
                    dateStack.BindingContext = dateStackView;
                    dateStack.SetBinding(WidthRequestProperty, "Width");
                }
                else
                {
                    dateStackView.BindingContext = dateStack;
                    dateStackView.SetBinding(WidthRequestProperty, "Width");
                }

                // Rebound on every row, so the footer's sum cell ends up following the last row's
                // date cell width.
                dateFooterStack.BindingContext = dateStackView;
                dateFooterStack.SetBinding(WidthRequestProperty, "Width");

                currentColumn++;

                if (isElSelected)
                {
                    var elStackView = GetItemView(item.El, currentColumn, row, TextAlignment.End);
                    elStackView.SetValue(Grid.ColumnProperty, currentColumn);
                    elStackView.SetValue(Grid.RowProperty, row);
                    grid.Children.Add(elStackView);
                    // El is spoken from the numeric ActualElValue, while Prod, Fjarr and meter
                    // below are spoken from their display strings.
                    rowAccessibilityText += string.Format(HelpTextStrings.ConsumptionTableEl, item.ActualElValue);
                    AutomationProperties.SetIsInAccessibleTree(elStackView, false);
                    currentColumn++;
                }

                if (isProdSelected)
                {
                    var prodStackView = GetItemView(item.Prod, currentColumn, row, TextAlignment.End);
                    prodStackView.SetValue(Grid.ColumnProperty, currentColumn);
                    prodStackView.SetValue(Grid.RowProperty, row);
                    grid.Children.Add(prodStackView);
                    rowAccessibilityText += string.Format(HelpTextStrings.ConsumptionTableProd, item.Prod);
                    AutomationProperties.SetIsInAccessibleTree(prodStackView, false);
                    currentColumn++;
                }

                if (isFjarrSelected)
                {
                    var fjarrStackView = GetItemView(item.Fjarr, currentColumn, row, TextAlignment.End);
                    fjarrStackView.SetValue(Grid.ColumnProperty, currentColumn);
                    fjarrStackView.SetValue(Grid.RowProperty, row);
                    grid.Children.Add(fjarrStackView);
                    rowAccessibilityText += string.Format(HelpTextStrings.ConsumptionTableFjarr, item.Fjarr);
                    AutomationProperties.SetIsInAccessibleTree(fjarrStackView, false);
                    currentColumn++;
                }

                // A meter cell is added only when this item has meter text. An item without it
                // leaves that cell empty, rather than showing the no-data label GetItemView would
                // use.
                if (!string.IsNullOrEmpty(item.ElMeter) && isMeterVisible)
                {
                    var elMeterStackView = GetItemView(item.ElMeter, currentColumn, row, TextAlignment.End);
                    elMeterStackView.SetValue(Grid.ColumnProperty, currentColumn);
                    elMeterStackView.SetValue(Grid.RowProperty, row);
                    grid.Children.Add(elMeterStackView);
                    rowAccessibilityText += string.Format(HelpTextStrings.ConsumptionTableMeter, item.ElMeter);
                    AutomationProperties.SetIsInAccessibleTree(elMeterStackView, false);
                    currentColumn++;
                }

                // The overlay gets no Column value, so it starts at column 0. The span set below
                // stretches it over the whole row. Added after the cells, it is the row's only
                // accessible element.
                var transparentStack = GetTransparentItemView(string.Empty, currentColumn, row, TextAlignment.Center);
                AutomationProperties.SetIsInAccessibleTree(transparentStack, true);
                transparentStack.SetValue(Grid.RowProperty, row);
                grid.Children.Add(transparentStack);
                currentColumn++;

                // The row's help text combines the date with each visible column's value, in
                // column order.
                AutomationProperties.SetHelpText(transparentStack, rowAccessibilityText);
                // The span equals the shared column count, so the overlay covers every cell in the
                // row.
                transparentStack.SetValue(Grid.ColumnSpanProperty, grid.ColumnDefinitions.Count);
            }

            // The outer layout has two rows: the header in an Auto row and the scroll view in the
            // Star row below. The header therefore stays put while rows scroll.
            var bottomGrid = new Grid
                         {
                             RowSpacing = 0,
                             ColumnSpacing = 0,
                         };

            bottomGrid.RowDefinitions = new RowDefinitionCollection
                                        {
                                            new RowDefinition
                                            {
                                                Height = GridLength.Auto,
                                            },
                                            new RowDefinition
                                            {
                                                Height = GridLength.Star,
                                            },
                                        };

            // Year periods get no totals footer. Otherwise the footer becomes the last body row,
            // spanning all columns and scrolling with the data.
            if (Period.PeriodType != Core.Models.Enums.PeriodType.Year)
            {
                footerGrid.SetValue(Grid.RowProperty, grid.RowDefinitions.Count);
                footerGrid.SetValue(Grid.ColumnSpanProperty, grid.ColumnDefinitions.Count);
                grid.RowDefinitions.Add(new RowDefinition
                                         {
                                             Height = GridLength.Auto,
                                         });
                grid.Children.Add(footerGrid);
            }

            // The footer grid is hidden from accessibility; the spoken totals text is put on its
            // date cell.
            AutomationProperties.SetIsInAccessibleTree(footerGrid, false);
            AutomationProperties.SetHelpText(dateFooterStack, accessibilityFooterText);

            // Adds an 8-unit transparent row after the data (and footer, if any), across all
            // columns.
            var spacerStack = new Grid
                              {
                                  BackgroundColor = Color.Transparent,
                                  HeightRequest = 8,
                                  HorizontalOptions = LayoutOptions.FillAndExpand,
                              };

            spacerStack.SetValue(Grid.RowProperty, grid.RowDefinitions.Count);
            spacerStack.SetValue(Grid.ColumnSpanProperty, grid.ColumnDefinitions.Count);
            grid.RowDefinitions.Add(new RowDefinition
                                    {
                                        Height = GridLength.Auto,
                                    });
            grid.Children.Add(spacerStack);

            // Only vertical scrolling is used; the horizontal bar is hidden and the body width
            // follows the shared columns.
            var scrollView = new ScrollView
            {
                Content = grid,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
            };

            headerGrid.SetValue(Grid.RowProperty, 0);
            scrollView.SetValue(Grid.RowProperty, 1);

            // A rounded-top bar in the dark primary colour forms the header background.
            var darkPurple = new BoxView
            {
                HeightRequest = 40,
                CornerRadius = new CornerRadius(12, 12, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Application.Current.DarkPrimaryColor(),
            };

            // The background spans every header column and is inserted at index 0, so it sits
            // beneath the title cells.
            darkPurple.SetValue(Grid.ColumnSpanProperty, headerGrid.ColumnDefinitions.Count);
            headerGrid.Children.Insert(0, darkPurple);
            bottomGrid.Children.Add(headerGrid);
            bottomGrid.Children.Add(scrollView);

            Content = bottomGrid;
        }

        /// <summary>
        /// Returns a deferred ordering of ItemsSource by the numeric Actual value of the sort
        /// column, ascending or descending. The date column sorts on ActualDate, not the display
        /// text.
        /// </summary>
        private IEnumerable<ConsumptionTableItem> SortList()
        {
            IEnumerable<ConsumptionTableItem> sortedList = null;
            switch (SortOptions.SortType)
            {
                case TableTitleType.Date:
                    sortedList = SortOptions.Ascending ? ItemsSource.OrderBy(x => x.ActualDate) : ItemsSource.OrderByDescending(x => x.ActualDate);
                    break;
                case TableTitleType.El:
                    sortedList = SortOptions.Ascending ? ItemsSource.OrderBy(x => x.ActualElValue) : ItemsSource.OrderByDescending(x => x.ActualElValue);
                    break;
                case TableTitleType.Fjarr:
                    sortedList = SortOptions.Ascending ? ItemsSource.OrderBy(x => x.ActualFjarrValue) : ItemsSource.OrderByDescending(x => x.ActualFjarrValue);
                    break;
                case TableTitleType.Prod:
                    sortedList = SortOptions.Ascending ? ItemsSource.OrderBy(x => x.ActualProdValue) : ItemsSource.OrderByDescending(x => x.ActualProdValue);
                    break;
                case TableTitleType.ElMeter:
                    sortedList = SortOptions.Ascending ? ItemsSource.OrderBy(x => x.ActualElMeterValue) : ItemsSource.OrderByDescending(x => x.ActualElMeterValue);
                    break;
            }

            return sortedList;
        }

        /// <summary>
        /// If the sort column is not shown, the sort falls back to Date and the direction is kept.
        /// It changes SortType on the current SortOptions object in place, so the SortOptions
        /// setter and its change notifications are not triggered. Date sorting is never changed
        /// here.
        /// </summary>
        private void SetFallbackSortOption(bool isElSelected, bool isProdSelected, bool isFjarrSelected, bool isMeterVisible)
        {
            switch (SortOptions.SortType)
            {
                case TableTitleType.El:
                    if (!isElSelected)
                    {
                        SortOptions.SortType = TableTitleType.Date;
                    }

                    break;
                case TableTitleType.Fjarr:
                    if (!isFjarrSelected)
                    {
                        SortOptions.SortType = TableTitleType.Date;
                    }

                    break;
                case TableTitleType.Prod:
                    if (!isProdSelected)
                    {
                        SortOptions.SortType = TableTitleType.Date;
                    }

                    break;
                case TableTitleType.ElMeter:
                    if (!isMeterVisible)
                    {
                        SortOptions.SortType = TableTitleType.Date;
                    }

                    break;
            }
        }

        /// <summary>
        /// Builds one header cell: a visual stack (optional dot, title and optional arrow) with a
        /// transparent FocusableButton on top that runs SortCommand. Index and columns only feed
        /// the spoken position text.
        /// </summary>
        private Grid GetTitleView(string title, Color circleColor, TableTitleType sortType, int columns, int index)
        {
            // The date title is padded on the left and the other titles on the right, matching the
            // start-aligned date and end-aligned value cells.
            var titleStack = new StackLayout
                             {
                                 Orientation = StackOrientation.Horizontal,
                                 BackgroundColor = Color.Transparent,
                                 Padding = sortType == TableTitleType.Date ? new Thickness(8, 6, 4, 4) : new Thickness(0, 6, 8, 4),
                                 Spacing = 0,
                             };
            //// If the focusable button is added as a property to SortingTitle StackLayout which takes in the text, binding functionality if not working, so this is one
            //// change where we are taking semantic label accessiblity in the mind.
            var focusableButton = new FocusableButton
                                  {
                                      BackgroundColor = Color.Transparent,
                                      ButtonSelectedBackgroundColor = Color.Transparent,
                                      ButtonBackgroundColor = Color.Transparent,
                                      OnlyOnFocus = true,
                                      Command = SortCommand,
                                      CommandParameter = new SortOptions
                                                         {
                                                             Ascending = !SortOptions.Ascending,
                                                             SortType = sortType,
                                                         },
                                  };

            // Ties the stack's background to the button's HasFocus: black while focused and
            // transparent otherwise. Both states are needed so the background resets when focus
            // leaves.
            var trigger = new DataTrigger(typeof(StackLayout))
                          {
                              Value = true,
                              Binding = new Binding
                                        {
                                            Source = focusableButton,
                                            Path = nameof(FocusableButton.HasFocus),
                                        },
                          };
            var triggerSetter = new Setter
                                {
                                    Property = BackgroundColorProperty,
                                    Value = Color.Black,
                                };
            trigger.Setters.Clear();
            trigger.Setters.Add(triggerSetter);
            titleStack.Triggers.Add(trigger);

            var notTrigger = new DataTrigger(typeof(StackLayout))
                             {
                                 Value = false,
                                 Binding = new Binding
                                           {
                                               Source = focusableButton,
                                               Path = nameof(FocusableButton.HasFocus),
                                           },
                             };

            var notTriggerSetter = new Setter
                                   {
                                       Property = BackgroundColorProperty,
                                       Value = Color.Transparent,
                                   };
            notTrigger.Setters.Clear();
            notTrigger.Setters.Add(notTriggerSetter);
            titleStack.Triggers.Add(notTrigger);
            // Only the three energy columns get a coloured 14-unit dot. El's dot has 4 units on
            // both sides; the others only on the right.
            if (sortType != TableTitleType.Date && sortType != TableTitleType.ElMeter)
            {
                titleStack.Children.Add(new BoxView
                                        {
                                            HeightRequest = 14,
                                            WidthRequest = 14,
                                            CornerRadius = 7,
                                            VerticalOptions = LayoutOptions.Center,
                                            BackgroundColor = circleColor,
                                            Margin = sortType == TableTitleType.El ? new Thickness(4, 0) : new Thickness(0, 0, 4, 0),
                                        });
            }

            titleStack.Children.Add(new Label
                                    {
                                        Text = title,
                                        TextColor = Color.White,
                                        VerticalOptions = LayoutOptions.Center,
                                        FontSize = 14,
                                        FontFamily = Application.Current.GothamMediumFont(),
                                    });

            // Only the active sort column shows an arrow. The icon-font glyph is picked by
            // SortOptions.Ascending.
            if (SortOptions.SortType == sortType)
            {
                titleStack.Children.Add(new Label
                                        {
                                            Text = SortOptions.Ascending ? "\uf0d8" : "\uf0d7",
                                            FontFamily = Application.Current.FontAwesomeProSolid(),
                                            TextColor = Color.White,
                                            VerticalOptions = LayoutOptions.Center,
                                            Margin = new Thickness(4, 0, 0, 0),
                                        });
            }

            // The active column's help text says it is selected and gives the direction. Other
            // columns invite sorting and state their position. For example, El in a three-column
            // table is index 1, read as position 2 of 3.
            var selectedHelpText = $"{HelpTextStrings.SelectedSortOption}{(SortOptions.Ascending ? HelpTextStrings.SortOptionsAscending : HelpTextStrings.SortOptionsDescending)}";
            switch (sortType)
            {
                case TableTitleType.Date:
                    AutomationProperties.SetHelpText(focusableButton, $"{string.Format(HelpTextStrings.TableCategory, HelpTextStrings.Date)}{(SortOptions.SortType == sortType ? selectedHelpText : string.Format(HelpTextStrings.SelectSorting, HelpTextStrings.Date) + string.Format(HelpTextStrings.CategoryIndex, index + 1, columns))}");
                    break;
                case TableTitleType.El:
                    AutomationProperties.SetHelpText(focusableButton, $"{string.Format(HelpTextStrings.TableCategory, HelpTextStrings.El)}{(SortOptions.SortType == sortType ? selectedHelpText : string.Format(HelpTextStrings.SelectSorting, HelpTextStrings.El) + string.Format(HelpTextStrings.CategoryIndex, index + 1, columns))}");
                    break;
                case TableTitleType.Fjarr:
                    AutomationProperties.SetHelpText(focusableButton, $"{string.Format(HelpTextStrings.TableCategory, HelpTextStrings.Fjarr)}{(SortOptions.SortType == sortType ? selectedHelpText : string.Format(HelpTextStrings.SelectSorting, HelpTextStrings.Fjarr) + string.Format(HelpTextStrings.CategoryIndex, index + 1, columns))}");
                    break;
                case TableTitleType.Prod:
                    AutomationProperties.SetHelpText(focusableButton, $"{string.Format(HelpTextStrings.TableCategory, HelpTextStrings.Prod)}{(SortOptions.SortType == sortType ? selectedHelpText : string.Format(HelpTextStrings.SelectSorting, HelpTextStrings.Prod) + string.Format(HelpTextStrings.CategoryIndex, index + 1, columns))}");
                    break;
                case TableTitleType.ElMeter:
                    AutomationProperties.SetHelpText(focusableButton, $"{string.Format(HelpTextStrings.TableCategory, HelpTextStrings.Meter)}{(SortOptions.SortType == sortType ? selectedHelpText : string.Format(HelpTextStrings.SelectSorting, HelpTextStrings.Meter) + string.Format(HelpTextStrings.CategoryIndex, index + 1, columns))}");
                    break;
            }

            // The button is added after the stack in the same grid cell, so it overlays the title
            // and receives the taps and focus.
            var columnGrid = new Grid();
            columnGrid.Children.Add(titleStack);
            columnGrid.Children.Add(focusableButton);

            return columnGrid;
        }

        /// <summary>
        /// Creates a body cell with alternating backgrounds: even rows white, odd rows light grey.
        /// Null or empty text is shown as the no-data string, wrapped to at most two lines. Both
        /// the stack and the label are left out of the accessibility tree.
        /// </summary>
        private StackLayout GetItemView(string text, int column, int row, TextAlignment textAlignment)
        {
            var stack = new StackLayout
                        {
                            BackgroundColor = row % 2 == 0 ? Color.White : Color.FromHex("#F3F3F3"),
                        };

            var label = new Label
                        {
                            LineBreakMode = LineBreakMode.WordWrap,
                            MaxLines = 2,
                            TextColor = Color.Black,
                            Text = string.IsNullOrEmpty(text) ? Strings.Gen_No_Data : text,
                            FontSize = 14,
                            Margin = new Thickness(8),
                        };

            AutomationProperties.SetIsInAccessibleTree(label, false);
            stack.Children.Add(label);
            AutomationProperties.SetIsInAccessibleTree(stack, false);
            return stack;
        }

        /// <summary>
        /// Creates the row overlay cell: the background and text are both transparent, so it draws
        /// nothing over the cells beneath.
        /// </summary>
        private StackLayout GetTransparentItemView(string text, int column, int row, TextAlignment textAlignment)
        {
            var stack = new StackLayout
                        {
                            BackgroundColor = Color.Transparent,
                        };

            var label = new Label
                        {
                            LineBreakMode = LineBreakMode.WordWrap,
                            MaxLines = 2,
                            TextColor = Color.Transparent,
                            Text = text,
                            FontSize = 14,
                            Margin = new Thickness(8),
                        };

            AutomationProperties.SetIsInAccessibleTree(label, false);
            stack.Children.Add(label);
            AutomationProperties.SetIsInAccessibleTree(stack, false);
            return stack;
        }

        /// <summary>
        /// Creates a grey footer cell. The bold font is used only for the sum label in the date
        /// column; totals use the book font.
        /// </summary>
        private StackLayout GetFooterView(string text, bool isBold = false)
        {
            var stack = new StackLayout
                        {
                            BackgroundColor = Color.FromHex("#d2d3d4"),
                        };

            var label = new Label
                        {
                            LineBreakMode = LineBreakMode.WordWrap,
                            MaxLines = 2,
                            TextColor = Color.Black,
                            Text = text,
                            FontSize = 14,
                            Margin = new Thickness(8),
                            HorizontalTextAlignment = TextAlignment.Start,
                            FontFamily = isBold ? Application.Current.GothamMediumFont() : Application.Current.GothamBookFont(),
                        };

            AutomationProperties.SetIsInAccessibleTree(label, false);
            stack.Children.Add(label);
            AutomationProperties.SetIsInAccessibleTree(stack, false);
            return stack;
        }

        /// <summary>
        /// Replacing the collection calls ItemsSourceChanged, which rebuilds the table. The control
        /// does not subscribe to CollectionChanged, so adding or removing items without reassigning
        /// ItemsSource does not rebuild it.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource", typeof(ObservableCollection<ConsumptionTableItem>), typeof(ConsumptionTableControl), propertyChanged: ItemsSourceChanged, defaultValue: null, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// No change callback is set, so changing Period alone leaves the current table as it is;
        /// the new value is read on the next Init.
        /// </summary>
        public static readonly BindableProperty PeriodProperty =
            BindableProperty.Create("Period", typeof(PeriodItemViewModel), typeof(ConsumptionTableControl), propertyChanged: null, defaultValue: null, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Ignores any parameter that is not a SortOptions. Otherwise it stores the header's
        /// options and rebuilds the whole table with the new order, arrow and help texts.
        /// </summary>
        public ICommand SortCommand => sortCommand ?? (sortCommand = new Command(param =>
        {
            if (!(param is SortOptions sortBy))
            {
                return;
            }

            SortOptions = sortBy;
            Init();
        }));

        /// <summary>
        /// Static property-changed callback. It finds the owning control and rebuilds it for the
        /// new collection.
        /// </summary>
        private static void ItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is ConsumptionTableControl view))
            {
                return;
            }

            view.Init();
        }

        //// Filtered values received in ItemsSource property with actual data values can be set directly to AutomationProperty.HelpText
        public ObservableCollection<ConsumptionTableItem> ItemsSource
        {
            // Reads the bindable property, so values set through bindings are seen here.
            get => (ObservableCollection<ConsumptionTableItem>)GetValue(ItemsSourceProperty);
            set
            {
                // Setting the same collection again through this setter is a no-op. A new
                // collection goes through SetValue, which triggers the rebuild.
                if (Equals(ItemsSource, value))
                {
                    return;
                }

                SetValue(ItemsSourceProperty, value);
                OnPropertyChanged(nameof(SortCommand));
                OnPropertyChanged(nameof(ItemsSource));
            }
        }

        /// <summary>
        /// Read by Init for the date title wording and to decide whether the footer is shown.
        /// </summary>
        public PeriodItemViewModel Period
        {
            get => (PeriodItemViewModel)GetValue(PeriodProperty);
            set
            {
                // An equal Period is ignored. A new one is stored without rebuilding, because
                // PeriodProperty has no change callback.
                if (Equals(Period, value))
                {
                    return;
                }

                SetValue(PeriodProperty, value);
                OnPropertyChanged(nameof(SortCommand));
                OnPropertyChanged(nameof(Period));
            }
        }

        /// <summary>
        /// Starts as a default SortOptions. SetFallbackSortOption may change its SortType in place.
        /// </summary>
        private SortOptions sortOptions = new SortOptions();
        public SortOptions SortOptions
        {
            get => sortOptions;
            // Stores the options and raises notifications, but does not rebuild; SortCommand calls
            // Init right after assigning.
            set
            {
                if (Equals(sortOptions, value))
                {
                    return;
                }

                sortOptions = value;
                OnPropertyChanged(nameof(SortCommand));
                OnPropertyChanged(nameof(SortOptions));
            }
        } 

        /// <summary>
        /// Backing field for ColWidth, starting at 0.
        /// </summary>
        private double colWidth;
        public double ColWidth
        {
            get => colWidth;
            set
            {
                // Uses an exact double comparison; only a different value is stored and announced.
                if (colWidth == value)
                {
                    return;
                }

                colWidth = value;
                OnPropertyChanged(nameof(ColWidth));
            }
        }
    }
}

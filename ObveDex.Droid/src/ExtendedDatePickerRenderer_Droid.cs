/*
 * Android renderer for CustomDatePicker_Droid. It makes the native control non-focusable and gives
 * it a background with no visible border. When the picker dialog is built, the renderer sets the
 * dialog's title and shows or hides the day, month and year views according to the element's
 * HasDay, HasMonth and HasYear flags. It finds those views by their framework id names. If a
 * lookup misses or throws, the dialog is returned without that change.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using ObveDex.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(CustomDatePicker_Droid), typeof(ObveDex.Droid.ExtendedDatePickerRenderer_Droid))]

namespace ObveDex.Droid
{
    /// <summary>
    ///     Extended date picker renderer allows the picker to show or hide the day of month and month.
    /// </summary>
	public class ExtendedDatePickerRenderer_Droid : DatePickerRenderer
    {

        public ExtendedDatePickerRenderer_Droid(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.Focusable = false;

                var gradientDrawable = new GradientDrawable();
                // A stroke width of 0 draws no line, so this drawable replaces the control's
                // default background with one that has no visible border.
                gradientDrawable.SetStroke(0, Color.LightGray);
                Control.SetBackground(gradientDrawable);
            }
        }

        /// <summary>
        /// Creates Date Picker Dialog
        /// </summary>
        /// <param name="year">Year</param>
        /// <param name="month">Month</param>
        /// <param name="day">Day</param>
        /// <returns>Dialog</returns>
		protected override Android.App.DatePickerDialog CreateDatePickerDialog(int year, int month, int day)
        {
            var dialog = base.CreateDatePickerDialog(year, month, day);
            // Despite its name, this variable holds the Forms element. Any other element type gets
            // the default dialog unchanged.
            var renderer = Element as CustomDatePicker_Droid;
            if (renderer == null) return dialog;
            var element = renderer.DatePicker;

            if (element == null) return dialog;
            // The title is set before the try block, so it is kept even if hiding a view fails.
            dialog.SetTitle(element.Title);
            try
            {
                // GetIdentifier returns 0 when the android package has no id with this name.
                // FindViewById returns null when the dialog's layout has no such view. In either
                // case the day view is left as it is.
                var dayId = Resources.GetIdentifier("day", "id", "android");
                if (dayId != 0)
                {
                    var dayPicker = dialog.DatePicker.FindViewById(dayId);
                    if (dayPicker != null)
                    {
                        // If dev wants day visible / invisible
                        dayPicker.Visibility = element.HasDay
                            ? Android.Views.ViewStates.Visible
                            : Android.Views.ViewStates.Gone;
                    }
                }

                // The month lookup follows the same steps as the day lookup. A month id of 0 or a
                // missing view leaves the month view unchanged.
                var monthId = Resources.GetIdentifier("month", "id", "android");
                if (monthId != 0)
                {
                    var monthPicker = dialog.DatePicker.FindViewById(monthId);
                    if (monthPicker != null)
                    {
                        // If dev wants month visible / invisible
                        monthPicker.Visibility = element.HasMonth
                            ? Android.Views.ViewStates.Visible
                            : Android.Views.ViewStates.Gone;
                    }
                }

                // The year lookup follows the same steps. A year id of 0 or a missing view leaves
                // the year view unchanged.
                var yearId = Resources.GetIdentifier("year", "id", "android");
                if (yearId != 0)
                {
                    var yearPicker = dialog.DatePicker.FindViewById(yearId);
                    if (yearPicker != null)
                    {
                        // If dev wants year visible / invisible
                        yearPicker.Visibility = element.HasYear
                            ? Android.Views.ViewStates.Visible
                            : Android.Views.ViewStates.Gone;
                    }
                }
            }
            catch (Exception)
            {
                // If a lookup throws, any visibility changes made before it stay in place. The
                // dialog is still returned rather than the error being passed on.
                return dialog;
            }
            return dialog;
        }
    }
}

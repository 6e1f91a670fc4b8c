/*
 * Customises the Android date picker. The inline control is made non-focusable and given a
 * stroke-free background. When the bound element is a CustomDatePicker_Droid, its DatePicker
 * settings supply the dialog title and decide which of the day, month and year spinners stay
 * visible.
 */
using Android.App;
using Android.Content;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;

using Microsoft.Maui.Controls.Platform;
using ObveDex.Maui.Controls;
using Graphics = Android.Graphics;

namespace ObveDex.Maui.Droid
{
    public class ExtendedDatePickerRenderer_Droid : DatePickerRenderer
    {
        public ExtendedDatePickerRenderer_Droid(Context context) : base(context)
        {
            
        }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.Focusable = false;

                var gd = new Graphics.Drawables.GradientDrawable();
                // A zero-width stroke draws no border, and the plain drawable replaces the default
                // underlined background.
                gd.SetStroke(0, Graphics.Color.LightGray);
                Control.SetBackground(gd);
            }
        }

        protected override DatePickerDialog CreateDatePickerDialog(int year, int month, int day)
        {
            var dialog = base.CreateDatePickerDialog(year, month, day);

            // Any other element, or one without DatePicker settings, gets the unmodified base
            // dialog.
            if (Element is not CustomDatePicker_Droid element)
            {
                return dialog;
            }

            var datePicker = element.DatePicker;

            if (datePicker is null)
            {
                return dialog;
            }

            dialog.SetTitle(datePicker.Title);

            // Any failure while hiding spinners is ignored, so the dialog is still returned with
            // whatever was already applied.
            try
            {
                {
                    // Looks up the framework id of the day spinner; 0 means this Android build has
                    // no such id.
                    var dayPickerId = this.Resources.GetIdentifier("day", "id", "android");
                    if (dayPickerId != 0)
                    {
                        // FindViewById returns null when the current dialog layout has no such
                        // view, and then nothing changes.
                        var dayPicker = dialog.DatePicker.FindViewById(dayPickerId);
                        if (dayPicker!= null)
                        {
                            // Gone also removes the spinner's space, so for example HasDay false
                            // with month and year true leaves a month-and-year picker.
                            dayPicker.Visibility = datePicker.HasDay ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
                        }
                    }
                }
                {
                    var monthPickerId = this.Resources.GetIdentifier("month", "id", "android");
                    if (monthPickerId != 0)
                    {
                        var monthPicker = dialog.DatePicker.FindViewById(monthPickerId);
                        if(monthPicker != null)
                        {
                            monthPicker.Visibility = datePicker.HasMonth ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
                        }
                    }
                }
                {
                    var yearPickerId = this.Resources.GetIdentifier("year", "id", "android");
                    if (yearPickerId != 0)
                    {
                        var yearPicker = dialog.DatePicker.FindViewById(yearPickerId);
                        if(yearPicker != null)
                        {
                            yearPicker.Visibility = datePicker.HasYear ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
            }
            return dialog;
        }
    }
}

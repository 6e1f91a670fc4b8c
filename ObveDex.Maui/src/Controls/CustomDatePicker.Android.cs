/*
 * A see-through DatePicker that passes each chosen date on to the ExtendedDatePicker handed to its
 * constructor. The constructor stores that target, hides its own text and background, leaves the
 * accessibility tree, and then subscribes to DateSelected.
 */
using Microsoft.Maui.Handlers;

namespace ObveDex.Maui.Controls;
public class CustomDatePicker_Droid : Microsoft.Maui.Controls.DatePicker {
    private ExtendedDatePicker datePicker;

    public CustomDatePicker_Droid(ExtendedDatePicker datePicker) {
        AutomationProperties.SetIsInAccessibleTree(this, false);

        DatePicker = datePicker;


        TextColor = Colors.Transparent;
        BackgroundColor = Colors.Transparent;
        DateSelected += CustomDatePicker_Droid_DateSelected;
    }

    void CustomDatePicker_Droid_DateSelected(object? sender, DateChangedEventArgs e) {
        		// With no DatePicker set, the null-conditional call skips forwarding and the
        		// selection is dropped.
        		DatePicker?.DateChanged(e.NewDate);
    }

    public ExtendedDatePicker DatePicker {
        get => datePicker;
        set {
            if (Equals(datePicker, value)) {
                return;
            }

            datePicker = value;

            OnPropertyChanged();
        }
    }
}

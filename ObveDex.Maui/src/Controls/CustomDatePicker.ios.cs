/*
 * The iOS counterpart of the Android date picker: a transparent DatePicker, left out of the
 * accessibility tree, that forwards DateSelected to the ExtendedDatePicker it holds. It differs
 * only in the iOS update mode.
 */
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Microsoft.Maui.Handlers;

namespace ObveDex.Maui.Controls;
public class CustomDatePicker_iOS : Microsoft.Maui.Controls.DatePicker {
    private ExtendedDatePicker datePicker;

    public CustomDatePicker_iOS(ExtendedDatePicker datePicker) {
        AutomationProperties.SetIsInAccessibleTree(this, false);

        DatePicker = datePicker;

        // WhenFinished updates the date only once the user confirms, so DateSelected fires once
        // per choice rather than while the wheel spins.
        this.On<iOS>().SetUpdateMode(UpdateMode.WhenFinished);

        TextColor = Colors.Transparent;
        BackgroundColor = Colors.Transparent;
        DateSelected += CustomDatePicker_iOS_DateSelected;
    }

    private void CustomDatePicker_iOS_DateSelected(object? sender, DateChangedEventArgs e) {
        		// Nothing is forwarded while DatePicker is null.
        		DatePicker?.DateChanged(e.NewDate);
    }

    public ExtendedDatePicker DatePicker {
        get => datePicker;
        set {
            // Returns on an equal value, so PropertyChanged is raised only when the target
            // actually changes.
            if (Equals(datePicker, value)) {
                return;
            }

            datePicker = value;

            OnPropertyChanged();
        }
    }
}

/*
 * A TimePicker subclass whose empty constructor adds no behaviour.
 */
namespace ObveDex.Maui.Controls;

public class ExtendedTimePicker : Microsoft.Maui.Controls.TimePicker {
    public ExtendedTimePicker() {
    }
}

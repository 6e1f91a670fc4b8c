/*
 * A ScrollView that passes every Scrolled event to a bindable ScrolledCommand and also exposes a
 * LoadMoreCommand bindable property. The constructor wires the event handler. The view model
 * supplies the commands through bindings.
 */
using System.Windows.Input;

namespace ObveDex.Maui.Controls;

public class ExtendedScrollView : Microsoft.Maui.Controls.ScrollView {
    private ICommand changePositionCommand;

    public ExtendedScrollView() {
        Scrolled += ExtendedScrollView_Scrolled;
    }

    private void ExtendedScrollView_Scrolled(object sender, ScrolledEventArgs e) {
        // The full ScrolledEventArgs is the command parameter, so the bound command can read
        // ScrollX and ScrollY. If nothing is bound, the null-conditional call does nothing.
        ScrolledCommand?.Execute(e);
    }

    public ICommand ChangePositionCommand {
        get {
            // Created on the first get and cached in the field, so every later read returns the
            // same instance.
            return changePositionCommand ?? (changePositionCommand = new Command(
										(param) => {
										}));
        }
    }

    /// <summary>
    /// Defaults to null and binds one way, from the source to this view.
    /// </summary>
    public static readonly BindableProperty ScrolledCommandProperty =
        BindableProperty.Create(nameof(ScrolledCommand), typeof(ICommand), typeof(ExtendedScrollView), null, BindingMode.OneWay);

    public ICommand ScrolledCommand {
        get {
            return (ICommand)GetValue(ScrolledCommandProperty);
        }
        set {
            // An equal value returns early and leaves the stored value and its notifications
            // unchanged.
            if (Equals(ScrolledCommand, value)) {
                return;
            }

            SetValue(ScrolledCommandProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Same pattern as ScrolledCommandProperty: default null, one-way binding.
    /// </summary>
    public static readonly BindableProperty LoadMoreCommandProperty =
        BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(ExtendedScrollView), null, BindingMode.OneWay);

    public ICommand LoadMoreCommand {
        get {
            return (ICommand)GetValue(LoadMoreCommandProperty);
        }
        set {
            if (Equals(LoadMoreCommand, value)) {
                return;
            }

            SetValue(LoadMoreCommandProperty, value);
            OnPropertyChanged();
        }
    }
}

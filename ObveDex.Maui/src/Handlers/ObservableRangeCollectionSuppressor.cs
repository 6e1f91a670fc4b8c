/*
 * Collection whose change notifications can be muted. While SuppressNotification is true, every
 * CollectionChanged raise is swallowed and only remembered. Turning suppression off sends a single
 * Reset if anything was swallowed, so a listener can rebuild once after a batch of edits.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using MvvmHelpers;

namespace ObveDex.Maui.Handlers;

public class ObservableRangeCollectionSuppressor<T> : ObservableRangeCollection<T>
{
    private bool _suppressNotification = false;

    public bool SuppressNotification
    {
        get
        {
            return _suppressNotification;
        }
        set
        {
            if (_suppressNotification == value)
                return;

            _suppressNotification = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(SuppressNotification)));

            // The flag is already false here, so this Reset passes through OnCollectionChanged to
            // the base instead of being swallowed again.
            if (_suppressNotification == false && _notificationSuppressed)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                _notificationSuppressed = false;
            }
        }
    }

    private bool _notificationSuppressed = false;

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        if (SuppressNotification)
        {
            // Only the fact that a change happened is kept; the event arguments themselves are
            // dropped.
            _notificationSuppressed = true;
            return;
        }

        base.OnCollectionChanged(e);
    }
}

/*
 * Relays notifications from the profile page's nested option view models to the user as messages.
 * On appearing, the page subscribes to changes in five collections and to the view model's message
 * event, then calls SetItemHandlers with a synthetic Add so items already present get their
 * handlers. On disappearing it does the reverse with Remove. Each collection handler attaches or
 * detaches OnTestExecutedEvent on the items added or removed. For M2SOptionMapViewModel items it
 * also watches the inner M2s and Kam option collections, so options added later are wired up too.
 */
using CommunityToolkit.Maui.Views;
using ObveDex.Core;
using ObveDex.Maui.ViewModels;
using ObveDex.Maui.Views;
using ObveDex.Maui.Views.Popups;
using System.Collections.Specialized;
using System.Diagnostics;

namespace ObveDex.Maui;

public partial class HomeProfilePage : ContentPageBase
{
	public HomeProfilePage()
	{
		InitializeComponent();
	}


	protected override void OnAppearing()
	{
		base.OnAppearing();
		// Collection subscriptions come before SetItemHandlers, so items added from here on are
		// caught by the events, while items already present are caught by the synthetic Add.
		this.ViewModel.Col3M2.CollectionChanged += OnCol3M2CollectionChanged;
		this.ViewModel.Col3M3.CollectionChanged += OnCol3M3CollectionChanged;
        this.ViewModel.Col3M5.CollectionChanged += OnCol3M5CollectionChanged;
        this.ViewModel.Col6M3.CollectionChanged += OnCol6M3CollectionChanged;
        this.ViewModel.Col6M101.CollectionChanged += OnCol6M101CollectionChanged;
        // The view model's own results reach the user through the same ShowMessage path as test
        // notifications.
        this.ViewModel.MessageRecieved += this.OnMessageReceived;
        // This must run on every appearance, because OnDisappearing detaches all item handlers and
        // items already in the collections would otherwise stay silent after returning.
        this.SetItemHandlers(NotifyCollectionChangedAction.Add);

    }

    protected override void OnDisappearing()
	{
		base.OnDisappearing();
		this.ViewModel.Col3M2.CollectionChanged -= OnCol3M2CollectionChanged;
        this.ViewModel.Col3M3.CollectionChanged -= OnCol3M3CollectionChanged;
        this.ViewModel.Col3M5.CollectionChanged -= OnCol3M5CollectionChanged;
        this.ViewModel.Col6M3.CollectionChanged -= OnCol6M3CollectionChanged;
        this.ViewModel.Col6M101.CollectionChanged -= OnCol6M101CollectionChanged;
        this.ViewModel.MessageRecieved -= this.OnMessageReceived;
        // Mirrors the Add call in OnAppearing, and the two must stay paired: a delegate added
        // twice is invoked twice, so an unmatched += would show each message twice.
        this.SetItemHandlers(NotifyCollectionChangedAction.Remove);
    }

    private void SetItemHandlers(NotifyCollectionChangedAction action)
    {
        // The outer Col3M2 call wires the inner option collections themselves, and the loop then
        // wires the options already inside them, which no collection event will report.
        OnCol3M2CollectionChanged(this.ViewModel.Col3M2, ItemsArgs(action, this.ViewModel.Col3M2));
        foreach (var m2Map in this.ViewModel.Col3M2.OfType<M2SOptionMapViewModel>())
        {
            OnM2sOptionsCollectionChanged(m2Map.OptionsMap.M2sOptions, ItemsArgs(action, m2Map.OptionsMap.M2sOptions));
            OnKamOptionsCollectionChanged(m2Map.OptionsMap.KamOptions, ItemsArgs(action, m2Map.OptionsMap.KamOptions));
        }
        OnCol3M3CollectionChanged(this.ViewModel.Col3M3, ItemsArgs(action, this.ViewModel.Col3M3));
        OnCol3M5CollectionChanged(this.ViewModel.Col3M5, ItemsArgs(action, this.ViewModel.Col3M5));
        OnCol6M3CollectionChanged(this.ViewModel.Col6M3, ItemsArgs(action, this.ViewModel.Col6M3));
        OnCol6M101CollectionChanged(this.ViewModel.Col6M101, ItemsArgs(action, this.ViewModel.Col6M101));
    }

    private static NotifyCollectionChangedEventArgs ItemsArgs(NotifyCollectionChangedAction action, System.Collections.IEnumerable items)
    {
        // The list holds the changed items that the Add and Remove forms of
        // NotifyCollectionChangedEventArgs expect, and an empty collection gives an empty list
        // that the handlers loop over without effect.
        return new NotifyCollectionChangedEventArgs(action, items.Cast<object>().ToList());
    }

    private void OnMessageReceived(object sender, OperationResult args)
    {
        // On failure the exception text is preferred when present, falling back to the result's
        // own message.
        if (args.IsSuccess)
        {
            this.ShowMessage(args.Message);
        }
        else
        {
            if (args.Exception != null)
            {
                this.ShowMessage(args.Exception.Message);
            }
            else
            {
                this.ShowMessage(args.Message);
            }
        }

    }

    private void OnCol3M2CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Only Add and Remove change subscriptions, and any other action, such as Reset, leaves
        // them as they are.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                // OfType skips entries of other types, and a null NewItems yields an empty
                // sequence instead of throwing.
                foreach (var m2Map in e.NewItems?.OfType<M2SOptionMapViewModel>()?? Enumerable.Empty<M2SOptionMapViewModel>())
                {

                    m2Map.OptionsMap.M2sOptions.CollectionChanged += OnM2sOptionsCollectionChanged;
                    m2Map.OptionsMap.KamOptions.CollectionChanged += OnKamOptionsCollectionChanged;
                }
                break;

            case NotifyCollectionChangedAction.Remove:
                foreach (var m2Map in e.OldItems?.OfType<M2SOptionMapViewModel>()?? Enumerable.Empty<M2SOptionMapViewModel>())
                {

                    m2Map.OptionsMap.M2sOptions.CollectionChanged -= OnM2sOptionsCollectionChanged;
                    m2Map.OptionsMap.KamOptions.CollectionChanged -= OnKamOptionsCollectionChanged;
                }
                break;
        }

    }

    /// <summary>
    /// Kam and M2s options share the M2SOptionViewModel type and this one handler target, so both
    /// inner collections of an M2 map report through the same path.
    /// </summary>
    private void OnKamOptionsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach (var kamOptionViewModel in e.NewItems?.OfType<M2SOptionViewModel>() ?? Enumerable.Empty<M2SOptionViewModel>())
                {
                    kamOptionViewModel.TestExecutedEvent += this.OnTestExecutedEvent;
                }
                break;

            case NotifyCollectionChangedAction.Remove:
                foreach (var kamOptionViewModel in e.OldItems?.OfType<M2SOptionViewModel>() ?? Enumerable.Empty<M2SOptionViewModel>())
                {
                    kamOptionViewModel.TestExecutedEvent -= this.OnTestExecutedEvent;
                }
                break;
        }

    }

    private void OnM2sOptionsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach (var m2Option in e.NewItems?.OfType<M2SOptionViewModel>() ?? Enumerable.Empty<M2SOptionViewModel>())
                {
                    m2Option.TestExecutedEvent += this.OnTestExecutedEvent;
                }
                break;

            case NotifyCollectionChangedAction.Remove:
                foreach (var m2Option in e.OldItems?.OfType<M2SOptionViewModel>() ?? Enumerable.Empty<M2SOptionViewModel>())
                {
                    m2Option.TestExecutedEvent -= this.OnTestExecutedEvent;
                }
                break;
        }

    }

    /// <summary>
    /// This handler and the three after it follow the same pattern with a different item type. In
    /// these the OptionsMap raises TestExecutedEvent itself, with no inner collection to watch.
    /// </summary>
    private void OnCol3M3CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach (var m2Map in e.NewItems?.OfType<ValveOptionMapViewmodel>()?? Enumerable.Empty<ValveOptionMapViewmodel>())
                {
                    m2Map.OptionsMap.TestExecutedEvent += this.OnTestExecutedEvent;
                }
                break;

            case NotifyCollectionChangedAction.Remove:
                foreach (var m2Map in e.OldItems?.OfType<ValveOptionMapViewmodel>()?? Enumerable.Empty<ValveOptionMapViewmodel>())
                {
                    m2Map.OptionsMap.TestExecutedEvent -= this.OnTestExecutedEvent;
                }
                break;
        }

    }

    private void OnCol3M5CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach (var m2Map in e.NewItems?.OfType<MaintenanceMethodOptionMapViewmodel>()?? Enumerable.Empty<MaintenanceMethodOptionMapViewmodel>())
                {
                    m2Map.OptionsMap.TestExecutedEvent += this.OnTestExecutedEvent;
                }
                break;

            case NotifyCollectionChangedAction.Remove:
                foreach (var m2Map in e.OldItems?.OfType<MaintenanceMethodOptionMapViewmodel>()?? Enumerable.Empty<MaintenanceMethodOptionMapViewmodel>())
                {
                    m2Map.OptionsMap.TestExecutedEvent -= this.OnTestExecutedEvent;
                }
                break;
        }

    }

    private void OnCol6M3CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach (var m2Map in e.NewItems?.OfType<SkrapOptionMapViewModel>()?? Enumerable.Empty<SkrapOptionMapViewModel>())
                {
                    m2Map.OptionsMap.TestExecutedEvent += this.OnTestExecutedEvent;
                }
                break;

            case NotifyCollectionChangedAction.Remove:
                foreach (var m2Map in e.OldItems?.OfType<SkrapOptionMapViewModel>()?? Enumerable.Empty<SkrapOptionMapViewModel>())
                {
                    m2Map.OptionsMap.TestExecutedEvent -= this.OnTestExecutedEvent;
                }
                break;
        }

    }

    private void OnCol6M101CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach (var m2Map in e.NewItems?.OfType<SCIPSAlarmMapViewModel>()?? Enumerable.Empty<SCIPSAlarmMapViewModel>())
                {
                    m2Map.OptionsMap.TestExecutedEvent += this.OnTestExecutedEvent;
                }
                break;

            case NotifyCollectionChangedAction.Remove:
                foreach (var m2Map in e.OldItems?.OfType<SCIPSAlarmMapViewModel>()?? Enumerable.Empty<SCIPSAlarmMapViewModel>())
                {
                    m2Map.OptionsMap.TestExecutedEvent -= this.OnTestExecutedEvent;
                }
                break;
        }

    }

    /// <summary>
    /// Every wired option and options map ends here, and Debug.WriteLine is compiled in only for
    /// debug builds.
    /// </summary>
    private void OnTestExecutedEvent(object sender, NotificationEventArgs e)
    {
        this.ShowMessage(e.Message);
        Debug.WriteLine("Notify Event fired");
    }
}

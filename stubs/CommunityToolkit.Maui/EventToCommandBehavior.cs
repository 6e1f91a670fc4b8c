// Stands in for CommunityToolkit.Maui's EventToCommandBehavior: runs Command with CommandParameter when the named event fires.
using System.Reflection;
using System.Windows.Input;

namespace CommunityToolkit.Maui.Behaviors;

public class EventToCommandBehavior : Behavior<VisualElement>
{
    public static readonly BindableProperty EventNameProperty =
        BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), propertyChanged: OnEventNameChanged);

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

    static readonly MethodInfo OnEventMethod = typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);

    VisualElement element;
    EventInfo eventInfo;
    Delegate handler;

    public string EventName
    {
        get => (string)GetValue(EventNameProperty);
        set => SetValue(EventNameProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    protected override void OnAttachedTo(VisualElement bindable)
    {
        base.OnAttachedTo(bindable);
        element = bindable;
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += OnElementBindingContextChanged;
        Subscribe();
    }

    protected override void OnDetachingFrom(VisualElement bindable)
    {
        Unsubscribe();
        bindable.BindingContextChanged -= OnElementBindingContextChanged;
        element = null;
        BindingContext = null;
        base.OnDetachingFrom(bindable);
    }

    static void OnEventNameChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var behavior = (EventToCommandBehavior)bindable;
        behavior.Unsubscribe();
        behavior.Subscribe();
    }

    void OnElementBindingContextChanged(object sender, EventArgs e) => BindingContext = element.BindingContext;

    void Subscribe()
    {
        if (element == null || string.IsNullOrEmpty(EventName))
            return;

        eventInfo = element.GetType().GetRuntimeEvent(EventName)
            ?? throw new ArgumentException($"{element.GetType().Name} has no event {EventName}.", nameof(EventName));
        handler = OnEventMethod.CreateDelegate(eventInfo.EventHandlerType, this);
        eventInfo.AddEventHandler(element, handler);
    }

    void Unsubscribe()
    {
        if (handler != null)
            eventInfo.RemoveEventHandler(element, handler);
        eventInfo = null;
        handler = null;
    }

    void OnEvent(object sender, EventArgs e)
    {
        // With no CommandParameter set, the command gets null here. The toolkit's behavior would
        // pass the event args on through its EventArgsConverter, which this stub does not have.
        var parameter = CommandParameter;
        if (Command?.CanExecute(parameter) == true)
            Command.Execute(parameter);
    }
}

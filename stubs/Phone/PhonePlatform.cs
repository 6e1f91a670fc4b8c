// Stands in for the phone's platform under a MAUI app: the UI thread and main thread, the Essentials, the
// platform application, the window with plain handlers (platform views that are plain objects), realised Shell
// content, the Appearing/NavigatedTo a platform sends when the shown page changes, and the dialogs that alerts
// and action sheets open (answered by the person using the phone, see Screen).
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;

namespace Phone;

public static class PhonePlatform
{
    static readonly Type AlertManagerType = typeof(Window).Assembly.GetType("Microsoft.Maui.Controls.Platform.IAlertManager")!;
    static readonly List<Dialog> dialogs = [];
    static IMauiContext context;
    static Page lifecyclePage;
    static Shell hookedShell;
    static bool updating;

    public static UiThread UiThread { get; } = new();

    public static string DataFolder { get; private set; }

    public static Window Window { get; private set; }

    /// <summary>The open alerts and action sheets, the last one on top.</summary>
    public static IReadOnlyList<Dialog> Dialogs
    {
        get
        {
            lock (dialogs)
                return dialogs.ToList();
        }
    }

    /// <summary>The device's part, before the app is built: threads, Essentials and a data folder of its own.</summary>
    public static void Init(string dataFolder)
    {
        if (DataFolder != null)
            return;
        DataFolder = Directory.CreateDirectory(dataFolder).FullName;
        DispatcherProvider.SetCurrent(UiThread);
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.NonPublic | BindingFlags.Static)!
            .Invoke(null, [new Func<bool>(() => UiThread.IsMainThread), new Action<Action>(action => UiThread.Dispatch(action))]);
        Essentials.Install(DataFolder);
        UiThread.WorkDone += Update;
    }

    /// <summary>Starts the UI thread and on it the app, and waits until the app has settled after its start.</summary>
    public static void Run(Func<MauiApp> createApp)
    {
        UiThread.Start();
        UiThread.Invoke(() => Start(createApp));
        UiThread.WaitUntilSettled(Settle);
    }

    /// <summary>How long the phone waits at most for the app to settle after a touch.</summary>
    public static TimeSpan Settle { get; } = TimeSpan.FromSeconds(20);

    /// <summary>Starts the app as the platform does: builds it, creates its window and shows the window's page.</summary>
    public static Window Start(Func<MauiApp> createApp)
    {
        var services = createApp().Services;
        IPlatformApplication.Current = new PhoneApplication(services);
        var application = services.GetRequiredService<IApplication>();
        context = new MauiContext(new PhoneServices(services));
        ((Element)application).Handler = new PlainHandler<IApplication>(context);
        Window = (Window)application.CreateWindow(new ActivationState(context));
        Window.Handler = new PlainHandler<IWindow>(context);
        ((IWindow)Window).Created();
        ((IWindow)Window).Activated();
        Window.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Window.Page)) Update(); };
        ((Application)application).ModalPushed += (_, _) => Update();
        ((Application)application).ModalPopped += (_, _) => Update();
        Update();
        return Window;
    }

    /// <summary>The page on top of the window: an open popup's page, a modal page, or the shown page of the Shell.</summary>
    public static Page TopPage => Window?.Page == null ? null : ModalStack().LastOrDefault() ?? ShownPage(Window.Page);

    /// <summary>The page that is shown beneath any open popups.</summary>
    public static Page PageUnderPopups => Window?.Page == null ? null : ModalStack().LastOrDefault(modal => !IsPopup(modal)) ?? ShownPage(Window.Page);

    /// <summary>Whether the page is the page an open popup is shown in.</summary>
    public static bool IsPopup(Page page) => page is ContentPage { Content: CommunityToolkit.Maui.Views.Popup };

    /// <summary>Gives the window's pages handlers, realises the shown Shell content and sends Appearing/NavigatedTo
    /// to a newly shown page (Disappearing/NavigatedFrom to the one it covers); popups leave the page below shown.</summary>
    public static void Update()
    {
        var root = Window?.Page;
        if (root == null || updating)
            return;
        updating = true;
        try
        {
            Show(root);
        }
        finally
        {
            updating = false;
        }
    }

    static void Show(Page root)
    {
        Attach(root);
        if (root is Shell shell && shell != hookedShell)
        {
            hookedShell = shell;
            shell.Navigated += (_, _) => Update();
        }

        foreach (var modal in ModalStack())
            Attach(modal);
        var page = PageUnderPopups;
        if (page == null || page == lifecyclePage)
            return;
        var previous = lifecyclePage;
        lifecyclePage = page;
        Attach(page);
        if (previous != null)
        {
            previous.SendDisappearing();
            Send(previous, "SendNavigatedFrom", Arguments<NavigatedFromEventArgs>(page), false);
        }

        page.SendAppearing();
        Send(page, "SendNavigatedTo", Arguments<NavigatedToEventArgs>(previous));
    }

    /// <summary>Presses the phone's back button: closes an open dialog or popup, pops a modal page, or hands the
    /// press to the window (the Shell pops its stack). False when the app is at its root.</summary>
    public static bool Back()
    {
        var dialog = Dialogs.LastOrDefault();
        if (dialog != null)
        {
            dialog.Dismiss();
            return true;
        }

        var modal = ModalStack().LastOrDefault();
        if (modal != null)
        {
            if (!modal.SendBackButtonPressed())
                _ = modal.Navigation.PopModalAsync();
            return true;
        }

        return ((IWindow)Window).BackButtonClicked();
    }


    // The modal pages, then the pages of the open popups above them.
    static List<Page> ModalStack()
    {
        var stack = Window.Page.Navigation.ModalStack;
        return (stack.Count > 0 ? stack : Window.Navigation.ModalStack).Where(page => page != null).Concat(CommunityToolkit.Maui.Views.Popup.Shown).ToList();
    }

    // The Shell's shown page is the top of the shown section's stack, else its content (made when first shown).
    static Page ShownPage(Page root)
    {
        if (root is Shell { CurrentItem.CurrentItem: { } section })
        {
            var content = (IShellContentController)section.CurrentItem;
            return section.Stack.LastOrDefault(page => page != null) ?? content?.GetOrCreateContent();
        }

        return root is NavigationPage navigation ? navigation.CurrentPage : root;
    }

    static void Attach(Page page)
    {
        if (page.Handler == null)
            page.Handler = new PlainViewHandler(context);
    }

    static void Send(Page page, string method, params object[] arguments) =>
        typeof(Page).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(page, arguments);

    static T Arguments<T>(Page other) =>
        (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.NonPublic, null, [other, NavigationType.Replace], null);

    static void Open(Dialog dialog)
    {
        lock (dialogs)
            dialogs.Add(dialog);
    }

    static void Close(Dialog dialog)
    {
        lock (dialogs)
            dialogs.Remove(dialog);
    }

    /// <summary>An open alert or action sheet: its text and buttons, answered by pressing one, or dismissed.</summary>
    public class Dialog
    {
        readonly Action<string> answer;
        readonly string dismissed;

        Dialog(string title, string message, IEnumerable<string> buttons, Action<string> answer, string dismissed)
        {
            Title = title;
            Message = message;
            Buttons = buttons.Where(button => !string.IsNullOrEmpty(button)).ToList();
            this.answer = answer;
            this.dismissed = dismissed;
        }

        public string Title { get; }

        public string Message { get; }

        public IReadOnlyList<string> Buttons { get; }

        internal static Dialog Alert(AlertArguments alert) =>
            new(alert.Title, alert.Message, [alert.Accept, alert.Cancel], button => alert.SetResult(button == alert.Accept && alert.Accept != null), alert.Cancel);

        internal static Dialog ActionSheet(ActionSheetArguments sheet) =>
            new(sheet.Title, null, [sheet.Destruction, .. sheet.Buttons ?? [], sheet.Cancel], sheet.SetResult, sheet.Cancel);

        public void Press(string button)
        {
            Close(this);
            answer(button);
        }

        public void Dismiss() => Press(dismissed);
    }

    // What a platform's alert manager is given: alerts and action sheets open as dialogs on the phone.
    public class AlertManager : DispatchProxy
    {
        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            switch (targetMethod?.Name)
            {
                case "RequestAlert":
                    Open(Dialog.Alert((AlertArguments)args[1]));
                    break;
                case "RequestActionSheet":
                    Open(Dialog.ActionSheet((ActionSheetArguments)args[1]));
                    break;
                case "RequestPrompt":
                    ((PromptArguments)args[1]).SetResult(null);
                    break;
            }

            return null;
        }
    }

    class PhoneApplication(IServiceProvider services) : IPlatformApplication
    {
        public IServiceProvider Services => services;

        public IApplication Application => services.GetRequiredService<IApplication>();
    }

    // The platform's services: the app's, plus the alert manager the window asks for.
    class PhoneServices(IServiceProvider services) : IServiceProvider
    {
        readonly object alertManager = typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create), 2, [])!
            .MakeGenericMethod(AlertManagerType, typeof(AlertManager)).Invoke(null, null);

        public object GetService(Type serviceType) => serviceType == AlertManagerType ? alertManager : services.GetService(serviceType);
    }

    class PlainHandler<T>(IMauiContext context) : ElementHandler<T, object>(new PropertyMapper<T>()) where T : class, IElement
    {
        protected override object CreatePlatformElement() => new();

        public override void SetVirtualView(IElement view)
        {
            SetMauiContext(context);
            base.SetVirtualView(view);
        }
    }

    class PlainViewHandler(IMauiContext context) : ViewHandler<IView, object>(new PropertyMapper<IView>())
    {
        protected override object CreatePlatformView() => new();

        public override void SetVirtualView(IView view)
        {
            SetMauiContext(context);
            base.SetVirtualView(view);
        }
    }
}

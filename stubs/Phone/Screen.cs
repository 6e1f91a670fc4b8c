// Stands in for the phone's screen and touch: shows the page on top as text (title, tabs, labels, fields, pictures,
// switches, buttons, list rows built from their item templates, an open popup, alert or action sheet) and
// carries out what a person does on it: tap, type, pick, switch tab, press back, leave the app and come back. Runs on the UI thread.
using System.Collections;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Phone;

public static partial class Screen
{
    static readonly ConditionalWeakTable<ItemsView, List<(object Item, View Row)>> rows = new();

    public const string Help =
        "Commands: tap <text> [#n] | type <field> <text> | pick <option> | tab <name> | swipe [back|down] | drag <text> to <text> | back | resume | screen | quit\n" +
        "  <field> is a field's placeholder, title or label, or its number; <text> may be part of what is shown;\n" +
        "  #n taps the n-th of several that read the same; swipe down pulls a list to refresh it.";

    /// <summary>The screen as text.</summary>
    public static string Show()
    {
        var page = PhonePlatform.TopPage;
        if (page == null)
            return "(the screen is empty)";
        var text = new StringBuilder();
        var shown = PhonePlatform.PageUnderPopups;
        text.AppendLine($"== {Describe(shown)} ==");
        var tabs = Tabs();
        if (tabs.Count > 1 && Shell.GetTabBarIsVisible(shown) && shown.Parent is ShellContent or ShellSection)
            text.AppendLine("Tabs: " + string.Join("  ", tabs.Select(tab => tab == Shell.Current.CurrentItem.CurrentItem ? $"[{tab.Title}]" : tab.Title)));
        if (shown != page)
            text.AppendLine("-- popup --");
        var fields = 0;
        foreach (var line in Lines(page))
            text.AppendLine(line.Field != null ? $"{line.Indent}{++fields}. {line.Text}" : line.Indent + line.Text);
        foreach (var dialog in PhonePlatform.Dialogs)
        {
            text.AppendLine($"+-- {dialog.Title}");
            if (!string.IsNullOrEmpty(dialog.Message))
                text.AppendLine("| " + dialog.Message.ReplaceLineEndings("\n| "));
            text.AppendLine("| " + string.Join("  ", dialog.Buttons.Select(button => $"[{button}]")));
        }

        return text.ToString().TrimEnd();
    }

    /// <summary>Carries out one command; returns what to tell the person, or null.</summary>
    public static string Run(string command)
    {
        var parts = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var verb = parts.FirstOrDefault()?.ToLowerInvariant();
        var rest = parts.Length > 1 ? parts[1].Trim() : "";
        switch (verb)
        {
            case null:
            case "screen":
                return null;
            case "tap":
            case "pick":
                return Tap(rest, verb == "pick");
            case "type":
                return Type(rest);
            case "tab":
                return Tab(rest);
            case "swipe":
                return rest.Equals("down", StringComparison.OrdinalIgnoreCase) ? Pull() : Swipe(rest.Equals("back", StringComparison.OrdinalIgnoreCase) ? -1 : 1);
            case "drag":
                return Drag(rest);
            case "back":
                return PhonePlatform.Back() ? null : "(the app is at its start; back would close it)";
            case "resume":
                PhonePlatform.SleepAndResume();
                return null;
            default:
                return Help;
        }
    }

    static string Tap(string text, bool pick)
    {
        var dialog = PhonePlatform.Dialogs.LastOrDefault();
        if (dialog != null)
        {
            var button = Best(dialog.Buttons, button => button, text);
            if (button == null)
                return $"The dialog has no button \"{text}\".";
            dialog.Press(button);
            return null;
        }

        var lines = Lines(PhonePlatform.TopPage);
        if (pick)
        {
            var picker = lines.Select(line => line.Field).OfType<Picker>().FirstOrDefault(picker => Best(picker.Items, item => item, text) != null);
            if (picker != null)
            {
                // The picker's SelectedIndex is set directly, without opening anything. On the
                // device, a Picker first opens the platform's list of items and the choice is made
                // there.
                picker.SelectedIndex = picker.Items.IndexOf(Best(picker.Items, item => item, text));
                return null;
            }
        }

        var nth = Regex.Match(text, @"^(.*\S)\s+#(\d+)$");
        var target = nth.Success
            ? Matches(lines.Where(line => line.Tap != null), line => line.Name, text = nth.Groups[1].Value).ElementAtOrDefault(int.Parse(nth.Groups[2].Value) - 1)
            : Best(lines.Where(line => line.Tap != null), line => line.Name, text);
        if (target == null)
            return Best(lines, line => line.Name, text) == null ? $"Nothing on the screen reads \"{text}\"." : $"\"{text}\" does nothing when tapped.";
        target.Tap();
        return null;
    }

    static string Type(string arguments)
    {
        var fields = Lines(PhonePlatform.TopPage).Where(line => line.Field != null).ToList();
        var words = arguments.Split(' ');
        for (var count = words.Length - 1; count >= 1; count--)
        {
            var name = string.Join(' ', words[..count]);
            var value = string.Join(' ', words[count..]);
            var field = int.TryParse(name, out var number) && number >= 1 && number <= fields.Count
                ? fields[number - 1]
                : fields.FirstOrDefault(line => line.Names.Any(fieldName => string.Equals(fieldName, name, StringComparison.CurrentCultureIgnoreCase)));
            if (field != null)
                return Enter(field.Field, value);
        }

        return "No field by that name; type <field> <text>, where <field> is a field's name or number.";
    }

    // Touching the field focuses it, the keyboard enters the text, and moving on leaves the field.
    static string Enter(View field, string value)
    {
        ((IView)field).IsFocused = true;
        string refused = null;
        switch (field)
        {
            case InputView input:
                // The whole value replaces the field's text in one assignment, so TextChanged is
                // raised once with the final text. On the device, a keyboard inserts each
                // character at the cursor, raises one change per key and keeps any text already in
                // the field.
                input.Text = value;
                break;
            case Picker picker:
                var item = Best(picker.Items, item => item, value);
                if (item == null)
                    refused = $"The list has no \"{value}\".";
                else
                    picker.SelectedIndex = picker.Items.IndexOf(item);
                break;
            case DatePicker date:
                // The date comes straight from the typed text, read in the current culture. On the
                // device, a DatePicker opens the platform's calendar dialog and the day is chosen
                // in it.
                if (DateTime.TryParse(value, CultureInfo.CurrentCulture, out var day))
                    date.Date = day;
                else
                    refused = "Give a date as yyyy-mm-dd.";
                break;
            case TimePicker time:
                // The time is parsed from the typed text in the invariant culture and set
                // directly. On the device, a TimePicker opens the platform's clock dialog instead.
                if (TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out var clock))
                    time.Time = clock;
                else
                    refused = "Give a time as hh:mm.";
                break;
            case Slider or Stepper:
                if (double.TryParse(value, CultureInfo.InvariantCulture, out var number))
                    field.SetValue(field is Slider ? Slider.ValueProperty : Stepper.ValueProperty, number);
                else
                    refused = "Give a number.";
                break;
            // A finger drags the map until the given latitude and longitude are in its centre.
            case Microsoft.Maui.Controls.Maps.Map map:
                var degrees = value.Split([' ', ','], StringSplitOptions.RemoveEmptyEntries);
                if (degrees.Length == 2 && double.TryParse(degrees[0], CultureInfo.InvariantCulture, out var latitude) && double.TryParse(degrees[1], CultureInfo.InvariantCulture, out var longitude))
                    map.MoveToRegion(Microsoft.Maui.Maps.MapSpan.FromCenterAndRadius(new Location(latitude, longitude), map.VisibleRegion?.Radius ?? Microsoft.Maui.Maps.Distance.FromMeters(200)));
                else
                    refused = "Give the centre as latitude longitude.";
                break;
        }

        ((IView)field).IsFocused = false;
        return refused;
    }

    // A swipe on the first carousel shows its next item (or, back, its previous one).
    static string Swipe(int step)
    {
        var carousel = Lines(PhonePlatform.TopPage).Select(line => line.Carousel).FirstOrDefault(carousel => carousel != null);
        if (carousel == null)
            return "Nothing on the screen swipes.";
        var count = (carousel.ItemsSource ?? Array.Empty<object>()).Cast<object>().Count();
        // Position stops at the first and the last item and ignores Loop. On the device, a
        // CarouselView with Loop set, which is its default, wraps from the last item to the first
        // and back.
        carousel.Position = Math.Clamp(carousel.Position + step, 0, count - 1);
        return null;
    }

    // A finger pulling the page down starts its refresh view's refresh, as the platform does.
    static string Pull()
    {
        var refresh = Descendants(PhonePlatform.TopPage).OfType<RefreshView>().FirstOrDefault(view => view.IsVisible && view.IsEnabled);
        if (refresh == null)
            return "Nothing on the screen refreshes.";
        refresh.IsRefreshing = true;
        return null;
    }

    /// <summary>The rest of a gesture, once the app has settled after its first part.</summary>
    public static Action NextStep { get; private set; }

    // A finger held on one element (drag starts), moved over another (drag over) and, once the app has settled,
    // let go where that one was (drop on what shows there now).
    static string Drag(string arguments)
    {
        var names = arguments.Split(" to ", 2, StringSplitOptions.TrimEntries);
        var source = names.Length == 2 ? Holder<DragGestureRecognizer>(names[0]) : null;
        var target = names.Length == 2 ? Holder<DropGestureRecognizer>(names[1]) : null;
        if (source == null || target == null)
            return "drag <text> to <text>: the first must be something to drag, the second something to drop on.";
        var data = ((DragStartingEventArgs)SendDragStarting.Invoke(source.GestureRecognizers.OfType<DragGestureRecognizer>().First(), [source, null, null])).Data;
        target.GestureRecognizers.OfType<DropGestureRecognizer>().First().SendDragOver(new DragEventArgs(data));
        var (layout, index) = (target.Parent as Layout, (target.Parent as Layout)?.Children.IndexOf(target) ?? -1);
        NextStep = () =>
        {
            NextStep = null;
            var under = index >= 0 && index < layout.Children.Count ? Holder<DropGestureRecognizer>((Element)layout.Children[index]) : target;
            SendDrop.Invoke(under.GestureRecognizers.OfType<DropGestureRecognizer>().First(), [new DropEventArgs(data.View)]);
        };
        return null;
    }

    // The element with that gesture that holds the text, or the element itself when it has one.
    static View Holder<T>(string text) where T : GestureRecognizer =>
        Descendants(PhonePlatform.TopPage).OfType<Label>().Where(label => label.IsVisible && LabelText(label).Contains(text, StringComparison.CurrentCultureIgnoreCase))
            .Select(label => Holder<T>(label)).FirstOrDefault(view => view != null);

    static View Holder<T>(Element element) where T : GestureRecognizer
    {
        for (var current = element; current is not (null or Page); current = current.Parent)
            if (current is View view && view.GestureRecognizers.OfType<T>().Any())
                return view;
        return null;
    }

    static IEnumerable<Element> Descendants(Element element) =>
        element == null ? [] : ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().SelectMany(child => Descendants(child).Prepend(child));

    static readonly MethodInfo SendDragStarting = typeof(DragGestureRecognizer).GetMethod("SendDragStarting", BindingFlags.Instance | BindingFlags.NonPublic)!;
    static readonly MethodInfo SendDrop = typeof(DropGestureRecognizer).GetMethod("SendDrop", BindingFlags.Instance | BindingFlags.NonPublic)!;

    static string Tab(string name)
    {
        var tab = Best(Tabs(), tab => tab.Title, name);
        if (tab == null)
            return $"No tab \"{name}\".";
        ((IShellItemController)Shell.Current.CurrentItem).ProposeSection(tab, true);
        return null;
    }

    static List<ShellSection> Tabs() =>
        PhonePlatform.Window?.Page is Shell { CurrentItem: { } item } ? item.Items.Where(section => section.IsVisible).ToList() : [];

    static string Describe(Page page) => string.IsNullOrWhiteSpace(page.Title) ? page.GetType().Name : $"{page.GetType().Name}: {page.Title}";

    // The one whose name is the text, else the first whose name holds it.
    static T Best<T>(IEnumerable<T> items, Func<T, string> name, string text) where T : class => Matches(items, name, text).FirstOrDefault();

    // Those whose name is the text, else those whose name holds it, in the order shown.
    static List<T> Matches<T>(IEnumerable<T> items, Func<T, string> name, string text) where T : class
    {
        var list = items.Where(item => !string.IsNullOrWhiteSpace(name(item))).ToList();
        var exact = list.Where(item => string.Equals(name(item).Trim(), text, StringComparison.CurrentCultureIgnoreCase)).ToList();
        return exact.Count > 0 ? exact : list.Where(item => name(item).Contains(text, StringComparison.CurrentCultureIgnoreCase)).ToList();
    }

    /// <summary>One line of the screen: what it reads, and what touching or typing into it reaches.</summary>
    record Line(string Text, string Name, Action Tap, View Field = null, string[] Names = null, string Indent = "", CarouselView Carousel = null);

    static List<Line> Lines(Element element)
    {
        var lines = new List<Line>();
        if (element != null)
            Walk(element, lines, "");
        return lines;
    }

    static void Walk(Element element, List<Line> lines, string indent)
    {
        if (element is VisualElement { IsVisible: false } or VisualElement { Opacity: <= 0 })
            return;
        switch (element)
        {
            case Label label:
                var text = LabelText(label);
                if (text.Length > 0)
                    lines.Add(new Line(text, text, TapFor(label), Indent: indent));
                return;
            case Button button when Covers(button):
                return;
            case Button button:
                Add(lines, indent, $"[{Name(button, button.Text)}]", Name(button, button.Text), button.IsEnabled ? () => Press(button) : null);
                return;
            case ImageButton image:
                Add(lines, indent, $"[{Name(image, null)}]", Name(image, null), image.IsEnabled ? () => Press(image) : null);
                return;
            case Switch toggle:
                Add(lines, indent, toggle.IsToggled ? "{on}" : "{off}", Name(toggle, null), () => toggle.IsToggled = !toggle.IsToggled);
                return;
            case CheckBox box:
                Add(lines, indent, box.IsChecked ? "[x]" : "[ ]", Name(box, null), () => box.IsChecked = !box.IsChecked);
                return;
            case RadioButton radio:
                var content = radio.Content is View view ? string.Join(" ", Lines(view).Select(line => line.Text)) : $"{radio.Content}";
                Add(lines, indent, (radio.IsChecked ? "(o) " : "( ) ") + content, content, () => radio.IsChecked = true);
                return;
            case ActivityIndicator busy:
                if (busy.IsRunning)
                    lines.Add(new Line("(loading...)", null, null, Indent: indent));
                return;
            case InputView or Picker or DatePicker or TimePicker or Slider or Stepper:
                AddField(lines, indent, (View)element);
                return;
            case ItemsView items:
                AddRows(lines, indent, items);
                return;
            case Image { Source: { IsEmpty: false } and not FileImageSource }:
                lines.Add(new Line("(picture)", null, null, Indent: indent));
                return;
            case Microsoft.Maui.Controls.Maps.Map map:
                AddField(lines, indent, map);
                foreach (var pin in map.Pins)
                    Add(lines, indent, $"(pin) {pin.Label}: {pin.Address}", $"{pin.Label}: {pin.Address}", pin.SendMarkerClick);
                return;
            case Image or BoxView or Microsoft.Maui.Controls.Shapes.Shape or ProgressBar or IndicatorView:
                return;
        }

        var children = ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().ToList();
        if (children.Count == 0 && element is View && element is not Layout && element is not ContentView && element is not Border)
            lines.Add(new Line($"[{element.GetType().Name}]", null, null, Indent: indent));
        foreach (var child in children)
            Walk(child, lines, indent);
    }

    static void Add(List<Line> lines, string indent, string text, string name, Action tap) => lines.Add(new Line(text, name, tap, Indent: indent));

    static void AddField(List<Line> lines, string indent, View field)
    {
        var label = lines.LastOrDefault(line => line.Field == null && line.Tap == null)?.Name;
        var (name, value) = field switch
        {
            Entry { IsPassword: true } entry => (entry.Placeholder, new string('*', entry.Text?.Length ?? 0)),
            InputView input => (input.Placeholder, input.Text),
            Picker picker => (picker.Title, picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] + " v" : "v"),
            DatePicker date => ((string)null, date.Date?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
            TimePicker time => (null, time.Time?.ToString(@"hh\:mm", CultureInfo.InvariantCulture)),
            Slider slider => (null, slider.Value.ToString(CultureInfo.InvariantCulture)),
            Stepper stepper => (null, stepper.Value.ToString(CultureInfo.InvariantCulture)),
            Microsoft.Maui.Controls.Maps.Map map => ("map", map.VisibleRegion == null ? "" : FormattableString.Invariant($"{map.VisibleRegion.Center.Latitude:0.0000} {map.VisibleRegion.Center.Longitude:0.0000}")),
            _ => (null, null)
        };
        // A field inside a control of the app's (an outlined entry) goes by the control's placeholder.
        var control = field.Parent;
        while (control is not (null or ContentView or Page))
            control = control.Parent;
        if (string.IsNullOrEmpty(name) && control is ContentView)
            name = control.GetType().GetProperty("Placeholder")?.GetValue(control) as string;
        name = Plain(string.IsNullOrEmpty(name) ? label ?? Name(field, null) : name);
        var names = new[] { name, label, field.AutomationId, SemanticProperties.GetDescription(field), SemanticProperties.GetHint(field) }
            .Where(fieldName => !string.IsNullOrWhiteSpace(fieldName)).ToArray();
        lines.Add(new Line($"<{name}: {value}>", name, field.IsEnabled ? () => ((IView)field).IsFocused = true : null, field.IsEnabled ? field : null, names, indent));
    }

    // A collection view builds no rows without a platform: each row is made from the item template, as the platform would.
    static void AddRows(List<Line> lines, string indent, ItemsView view)
    {
        if (view is StructuredItemsView { Header: { } header } structured)
            AddPart(lines, indent, view, header, structured.HeaderTemplate);
        var cache = rows.GetOrCreateValue(view);
        var used = new List<(object Item, View Row)>();
        var items = (view.ItemsSource ?? Array.Empty<object>()).Cast<object>().ToList();
        if (view is CarouselView carousel && items.Count > 0)
        {
            lines.Add(new Line($"({Math.Clamp(carousel.Position, 0, items.Count - 1) + 1} of {items.Count}, swipe for the others)", null, null, Indent: indent, Carousel: carousel));
            items = [items[Math.Clamp(carousel.Position, 0, items.Count - 1)]];
        }

        // A row is built and listed for every item in ItemsSource at once, and nothing lies out of
        // view. On the device, a CollectionView creates rows only for the items on screen and
        // reuses them as the list scrolls.
        foreach (var item in items)
        {
            if (view is GroupableItemsView { IsGrouped: true } grouped)
            {
                if (grouped.GroupHeaderTemplate != null)
                    Row(lines, indent, view, cache, used, item, grouped.GroupHeaderTemplate, "");
                foreach (var child in (item as IEnumerable)?.Cast<object>() ?? [])
                    Row(lines, indent, view, cache, used, child, view.ItemTemplate, "* ");
            }
            else
                Row(lines, indent, view, cache, used, item, view.ItemTemplate, "* ");
        }

        foreach (var stale in cache.Except(used))
            view.RemoveLogicalChild(stale.Row);
        cache.Clear();
        cache.AddRange(used);
        if (items.Count == 0 && view.EmptyView != null)
            AddPart(lines, indent, view, view.EmptyView, view.EmptyViewTemplate);
        if (view is StructuredItemsView { Footer: { } footer } withFooter)
            AddPart(lines, indent, view, footer, withFooter.FooterTemplate);
    }

    static void Row(List<Line> lines, string indent, ItemsView view, List<(object Item, View Row)> cache, List<(object Item, View Row)> used,
        object item, DataTemplate template, string bullet)
    {
        var entry = cache.FirstOrDefault(cached => Equals(cached.Item, item) && !used.Contains(cached));
        if (entry.Row == null)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, view);
            var row = template?.CreateContent() switch
            {
                View content => content,
                _ => new Label { Text = $"{item}" }
            };
            row.BindingContext = item;
            view.AddLogicalChild(row);
            entry = (item, row);
        }

        used.Add(entry);
        var start = lines.Count;
        Walk(entry.Row, lines, indent + "  ");
        if (lines.Count == start)
            return;
        var select = SelectFor(view, item);
        for (var i = start; i < lines.Count; i++)
            lines[i] = lines[i] with { Tap = lines[i].Tap ?? select };
        lines[start] = lines[start] with { Indent = indent + bullet };
    }

    static void AddPart(List<Line> lines, string indent, ItemsView view, object part, DataTemplate template)
    {
        if (part is View partView)
            Walk(partView, lines, indent);
        else if (template?.CreateContent() is View made)
        {
            made.BindingContext = part;
            view.AddLogicalChild(made);
            Walk(made, lines, indent);
        }
        else if ($"{part}".Length > 0)
            lines.Add(new Line($"{part}", $"{part}", null, Indent: indent));
    }

    static Action SelectFor(ItemsView view, object item) => view switch
    {
        SelectableItemsView { SelectionMode: SelectionMode.Single } single => () => single.SelectedItem = item,
        SelectableItemsView { SelectionMode: SelectionMode.Multiple } multiple => () =>
        {
            if (!multiple.SelectedItems.Remove(item))
                multiple.SelectedItems.Add(item);
        },
        _ => null
    };

    // What a touch on the element reaches: its own or an enclosing tap gesture, or the only switch beside it; else a
    // button without text laid over it across a grid's columns.
    static Action TapFor(Element element)
    {
        for (var current = element; current is not (null or Page); current = current.Parent)
        {
            if (current is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } gesture)
                return () => SendTapped.Invoke(gesture, [view, null]);
            if (current is Layout layout && current != element)
            {
                var toggles = layout.Children.Where(child => child is Switch or CheckBox && ((View)child).IsVisible).ToList();
                if (toggles.Count == 1)
                    return toggles[0] is Switch toggle ? () => toggle.IsToggled = !toggle.IsToggled : () => ((CheckBox)toggles[0]).IsChecked ^= true;
            }
        }

        for (var current = element; current is not (null or Page); current = current.Parent)
        {
            if (current is Grid grid && grid.Children.OfType<Button>().FirstOrDefault(cover => Covers(cover) && cover.IsVisible && cover.IsEnabled) is { } over)
                return () => Press(over);
        }

        return null;
    }

    // A button without text laid across a grid's columns: touching what it covers presses it.
    static bool Covers(Button button) => string.IsNullOrEmpty(button.Text) && button.Parent is Grid && Grid.GetColumnSpan(button) > 1;

    static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!;

    // A finger on a button presses it, lets go and so clicks it.
    static void Press(IButton button)
    {
        button.Pressed();
        button.Released();
        button.Clicked();
    }

    static string Name(View view, string text) =>
        new[] { Plain(text), SemanticProperties.GetDescription(view), SemanticProperties.GetHint(view), view.AutomationId, (view as ImageButton)?.Source is FileImageSource file ? Path.GetFileNameWithoutExtension(file.File) : null }
            .FirstOrDefault(name => !string.IsNullOrWhiteSpace(name)) ?? view.GetType().Name;

    static string LabelText(Label label)
    {
        var text = label.FormattedText?.Spans.Count > 0 ? string.Concat(label.FormattedText.Spans.Select(span => span.Text)) : label.Text;
        if (label.TextType == TextType.Html && text != null)
            text = WebUtility.HtmlDecode(Tags().Replace(text.Replace("<br>", " ").Replace("</p>", " "), ""));
        return Plain(text);
    }

    // Text without icon-font glyphs (the private use area) and with its lines joined.
    static string Plain(string text) =>
        text == null ? "" : string.Join(" ", new string(text.Where(c => c < '\uE000' || c > '\uF8FF').ToArray()).Split('\n', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)).Trim();

    [GeneratedRegex("<[^>]+>")]
    private static partial Regex Tags();
}

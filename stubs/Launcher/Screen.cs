// The host's screen, as text. After each step (the start, each command), and whenever the UI
// changes and then stays the same for a moment, it prints the page on top: its title, then each
// visible element in visual-tree order, numbered, then the open dialogs. The numbers of the last
// printed screen are what the commands refer to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Android.App;
using Android.OS;
using Environment = System.Environment;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AViewGroup = Android.Views.ViewGroup;

namespace Launcher
{
    // One numbered line of the screen and what a finger can do to it.
    sealed class Target
    {
        public string Text;
        public Action Tap;
        public Action<string> Type;
        public Action<string> Pick;
        public Action Hold;
    }

    static class Screen
    {
        const int PollMs = 100;
        const int SettleMs = 600;       // unchanged this long: settled
        const int BusySettleMs = 10000; // ... or this long while something shows it is busy
        const int StepMaxMs = 30000;    // a step's screen is printed after this even if never settled

        static Handler handler;
        static string seen, shown;
        static long seenAt, stepAt;
        static ManualResetEventSlim step;

        public static IReadOnlyList<Target> Targets { get; private set; } = new List<Target>();

        // The number of steps begun (the start, then one per command).
        public static long Steps { get; private set; }

        static long Now => Environment.TickCount64;

        public static void Start()
        {
            Dialogs.Subscribe();
            handler = new Handler(Looper.MainLooper);
            handler.PostDelayed(Tick, PollMs);
        }

        // On the main thread, before a step's work: the next settled screen is printed even if it
        // has not changed, and then done is set.
        public static void BeginStep(ManualResetEventSlim done)
        {
            Steps++;
            step = done;
            stepAt = seenAt = Now;
        }

        // The step did nothing (a bad command): no screen for it.
        public static void EndStep()
        {
            step?.Set();
            step = null;
        }

        static void Tick()
        {
            try
            {
                var renderer = new Renderer();
                renderer.Run();
                var text = renderer.ToString();
                var now = Now;
                if (text != seen)
                {
                    seen = text;
                    seenAt = now;
                }
                var still = now - seenAt;
                var settled = still >= SettleMs && !renderer.Busy || still >= BusySettleMs || step != null && now - stepAt >= StepMaxMs;
                if (settled && (text != shown || step != null))
                {
                    Console.Write(text);
                    Console.Out.Flush();
                    shown = text;
                    Targets = renderer.Targets;
                    EndStep();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("[screen] cannot show the page: " + e);
                EndStep();
            }
            handler.PostDelayed(Tick, PollMs);
        }
    }

    sealed class Renderer
    {
        // Whether the activity is resumed: the host's own record of the lifecycle (internal to ActivityThread's side).
        static readonly PropertyInfo activityState = typeof(Activity).GetProperty("State", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        readonly StringBuilder text = new StringBuilder();
        readonly List<Page> path = new List<Page>();
        int indent;
        bool inItem;

        public List<Target> Targets { get; } = new List<Target>();

        // Something on show says the app is at work (a spinner, a busy page, a loading dialog).
        public bool Busy { get; set; }

        public override string ToString() => text.ToString();

        public void Run()
        {
            var activity = ActivityThread.CurrentActivity;
            if (activity == null)
                Line("=== (home screen: the app is not running) ===");
            else if (activityState?.GetValue(activity)?.ToString() != "Resumed")
                Line("=== (home screen: the app is in the background) ===");
            else
            {
                var decor = activity.Window.DecorView as AViewGroup;
                var content = decor != null && decor.ChildCount > 0 ? decor.GetChildAt(0) : null;
                if ((content as IVisualElementRenderer)?.Element is Page page)
                    Top(page);
                else
                {
                    Line("=== " + activity.GetType().Name + " ===");
                    if (content != null)
                    {
                        var options = Dialogs.AndroidViews(content, out var texts);
                        texts.ForEach(t => Target(t));
                        options.ForEach(o => Target("[button] " + o.Text, () => o.View.PerformClick()));
                    }
                }
                Dialogs.Render(this);
            }
            text.AppendLine();
        }

        public void Line(string line) => text.Append(' ', indent * 2).AppendLine(line.Replace("\n", "\n" + new string(' ', indent * 2 + 6)));

        void Target(string line, Action tap = null, Action<string> type = null, Action<string> pick = null)
        {
            if (string.IsNullOrWhiteSpace(line)) return;
            Targets.Add(new Target { Text = line, Tap = tap, Type = type, Pick = pick });
            Line($"{Targets.Count,3}. {line}");
        }

        #region Pages

        void Top(Page top)
        {
            for (var page = top; page != null; page = Inner(page)) path.Add(page);
            var leaf = path.Last();
            Line("=== " + (string.IsNullOrEmpty(leaf.Title) ? "(" + leaf.GetType().Name + ")" : leaf.Title) + (leaf.IsBusy ? " (busy)" : "") + " ===");
            Busy |= leaf.IsBusy;
            ShowPage(top);
        }

        // The page shown inside a page that holds pages (null for a page of views).
        static Page Inner(Page page) => page switch
        {
            FlyoutPage f => f.IsPresented ? f.Flyout : f.Detail,
            NavigationPage n => n.CurrentPage,
            TabbedPage t => t.CurrentPage,
            CarouselPage c => c.CurrentPage,
            _ => null,
        };

        void ShowPage(Page page)
        {
            switch (page)
            {
                case FlyoutPage flyout:
                    if (flyout.IsPresented)
                        Target("[x] close menu", () => flyout.IsPresented = false);
                    else if (!(flyout.Detail is NavigationPage detail && detail.StackDepth == 1 && NavigationPage.GetHasNavigationBar(detail.CurrentPage)) && flyout.IsGestureEnabled)
                        Target("[=] menu (a swipe in from the edge)", () => flyout.IsPresented = true);
                    break;
                case NavigationPage navigation when navigation.CurrentPage is Page current && NavigationPage.GetHasNavigationBar(current):
                    if (navigation.StackDepth > 1 && NavigationPage.GetHasBackButton(current))
                        Target("[<] back", () => navigation.PopAsync());
                    else if (navigation.Parent is FlyoutPage owner && owner.Flyout != null)
                        Target("[=] menu", () => owner.IsPresented = true);
                    if (NavigationPage.GetTitleView(current) is View titleView)
                        Walk(titleView);
                    // The bar shows the toolbar items of every page on show.
                    foreach (var item in path.SelectMany(p => p.ToolbarItems))
                        Target((item.Order == ToolbarItemOrder.Secondary ? "[menu item] " : "[toolbar] ") + (item.Text ?? ImageName(item.IconImageSource)) + Disabled(item.IsEnabled),
                            Enabled(item.IsEnabled, () => ((IMenuItemController)item).Activate()));
                    break;
                case TabbedPage tabs:
                    foreach (var child in tabs.Children.ToList())
                        Target((child == tabs.CurrentPage ? "[tab*] " : "[tab] ") + child.Title, () => tabs.CurrentPage = child);
                    break;
            }
            var inner = Inner(page);
            if (inner != null)
                ShowPage(inner);
            else if (!(page is FlyoutPage || page is MultiPage<Page> || page is NavigationPage))
                foreach (var child in Children(page))
                    Walk(child);
        }

        #endregion

        #region Views

        void Walk(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            var view = element as View;
            var tap = view == null ? null : Enabled(view.IsEnabled, TapAction(view));
            switch (element)
            {
                case Page page:
                    ShowPage(page);
                    return;
                case Label label:
                    var labelText = LabelText(label);
                    if (!inItem || tap != null)
                        Target(tap != null ? "[link] " + labelText : labelText, tap);
                    foreach (var span in label.FormattedText?.Spans ?? Enumerable.Empty<Span>())
                    {
                        var spanTaps = span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                        if (spanTaps.Count > 0)
                            Target("[link] " + span.Text, Enabled(label.IsEnabled, () => spanTaps.ForEach(t => t.SendTapped(label))));
                    }
                    return;
                case Button button:
                    Target("[button] " + (string.IsNullOrEmpty(button.Text) ? ImageName(button.ImageSource) : button.Text) + Disabled(button.IsEnabled),
                        Enabled(button.IsEnabled, () => { button.SendPressed(); button.SendReleased(); button.SendClicked(); }));
                    return;
                case ImageButton imageButton:
                    Target("[button " + ImageName(imageButton.Source) + "]" + Disabled(imageButton.IsEnabled),
                        Enabled(imageButton.IsEnabled, () => { imageButton.SendPressed(); imageButton.SendReleased(); imageButton.SendClicked(); }));
                    return;
                case Image image:
                    var name = ImageName(image.Source) ?? (tap != null ? "?" : null);
                    if (name != null && (!inItem || tap != null))
                        Target("[image " + name + "]" + (tap != null ? " (tap)" : ""), tap);
                    return;
                case Entry entry:
                    var shown = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                    Target("[entry" + (entry.IsPassword ? ", password" : "") + "] " + entry.Placeholder + ": \"" + shown + "\"" + Disabled(entry.IsEnabled && !entry.IsReadOnly),
                        type: Enabled(entry.IsEnabled && !entry.IsReadOnly, s => Type(entry, s, entry.SendCompleted)));
                    return;
                case Editor editor:
                    Target("[editor] " + editor.Placeholder + ": \"" + editor.Text + "\"" + Disabled(editor.IsEnabled && !editor.IsReadOnly),
                        type: Enabled(editor.IsEnabled && !editor.IsReadOnly, s => Type(editor, s, editor.SendCompleted)));
                    return;
                case SearchBar search:
                    Target("[search] " + search.Placeholder + ": \"" + search.Text + "\"",
                        type: Enabled(search.IsEnabled, s => Type(search, s, search.OnSearchButtonPressed)));
                    return;
                case Switch toggle:
                    Target("[switch " + (toggle.IsToggled ? "on" : "off") + "]" + Disabled(toggle.IsEnabled), Enabled(toggle.IsEnabled, () => toggle.IsToggled = !toggle.IsToggled));
                    return;
                case CheckBox check:
                    Target((check.IsChecked ? "[x]" : "[ ]") + Disabled(check.IsEnabled), Enabled(check.IsEnabled, () => check.IsChecked = !check.IsChecked));
                    return;
                case RadioButton radio:
                    Target((radio.IsChecked ? "(o) " : "( ) ") + radio.Content, Enabled(radio.IsEnabled, () => radio.IsChecked = true));
                    return;
                case Picker picker:
                    var items = picker.Items.ToList();
                    Target("[picker] " + picker.Title + ": " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? items[picker.SelectedIndex] : "")
                        + (items.Count <= 12 ? "   (" + string.Join(" / ", items) + ")" : "   (" + items.Count + " items)") + Disabled(picker.IsEnabled),
                        pick: Enabled(picker.IsEnabled, s => picker.SelectedIndex = Choose(items, s) ?? throw new PickException(s)));
                    return;
                case DatePicker date:
                    Target("[date] " + date.Date.ToString("yyyy-MM-dd") + Disabled(date.IsEnabled),
                        pick: Enabled(date.IsEnabled, s => date.Date = DateTime.TryParse(s, out var d) ? d.Date : throw new PickException(s)));
                    return;
                case TimePicker time:
                    Target("[time] " + time.Time.ToString(@"hh\:mm") + Disabled(time.IsEnabled),
                        pick: Enabled(time.IsEnabled, s => time.Time = TimeSpan.TryParse(s, out var t) ? t : throw new PickException(s)));
                    return;
                case ActivityIndicator spinner:
                    if (spinner.IsRunning) { Target("[busy]"); Busy = true; }
                    return;
                case ProgressBar progress:
                    Target("[progress " + Math.Round(progress.Progress * 100) + "%]");
                    return;
                // A slider or stepper shows only its value: no command can drag the slider or
                // press the stepper's buttons, as a finger can on a device.
                case Slider slider:
                    Target("[slider " + slider.Value + "]");
                    return;
                case Stepper stepper:
                    Target("[stepper " + stepper.Value + "]");
                    return;
                // Only the address of a URL source is shown, and nothing inside the web page is
                // listed, so no command reaches it.
                case WebView web:
                    Target("[web] " + ((web.Source as UrlWebViewSource)?.Url ?? "(page)"));
                    return;
                case BoxView _:
                    return;
                case ListView list:
                    ShowList(list);
                    return;
                case TableView table:
                    ShowTable(table);
                    return;
                case ItemsView itemsView:
                    ShowCollection(itemsView);
                    return;
            }
            if (view != null && tap != null)
            {
                Item(view, "[tap] ", tap);
                return;
            }
            StandIn(element);
        }

        // Views of the control stand-ins, known by their host hooks (SfListView.TapItem/HoldItem,
        // SfPullToRefresh.Pull, SfChart.TapLegendItem, Map.Click, SfPopupLayout.TapOutside), and
        // layouts with BindableLayout items; other views show their children.
        void StandIn(Element element)
        {
            var tapItem = Hook(element, "TapItem");
            var bindableItems = BindableLayout.GetItemsSource(element) != null;
            if (Hook(element, "Pull") is MethodInfo pull)
                Target("[pull to refresh]", () => pull.Invoke(element, null));
            if (Hook(element, "TapLegendItem") is MethodInfo tapLegend)
            {
                Target("[chart]");
                // Each series: its point count and its first, last, lowest and highest value.
                foreach (var series in (element.GetType().GetProperty("Series")?.GetValue(element) as IEnumerable)?.Cast<object>().ToList() ?? new List<object>())
                {
                    var values = ((series.GetType().GetMethod("GetPoints")?.Invoke(series, null) as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                        .Select(p => (double)p.GetType().GetField("Item2").GetValue(p)).ToList();
                    string Number(double v) => v.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
                    Line("     " + (series.GetType().GetProperty("Label")?.GetValue(series) ?? series.GetType().Name) + ": " + values.Count + " points"
                        + (values.Count > 0 ? $", first {Number(values[0])}, last {Number(values[^1])}, min {Number(values.Min())}, max {Number(values.Max())}" : "")
                        + (series.GetType().GetProperty("IsVisible")?.GetValue(series) is false ? " (hidden)" : ""));
                }
                foreach (var legendItem in (element.GetType().GetProperty("LegendItems")?.GetValue(element) as IEnumerable)?.Cast<object>().ToList() ?? new List<object>())
                    Target("[legend] " + legendItem.GetType().GetProperty("Label")?.GetValue(legendItem), () => tapLegend.Invoke(element, new[] { legendItem }));
            }
            if (Hook(element, "Click") is MethodInfo click && click.GetParameters().Length == 1)
            {
                var center = (element.GetType().GetProperty("VisibleRegion")?.GetValue(element) is object region ? region.GetType().GetProperty("Center")?.GetValue(region) : null)
                    ?? Activator.CreateInstance(click.GetParameters()[0].ParameterType, 0d, 0d);
                Target("[map] (tap: a tap at " + center + ")", () => click.Invoke(element, new[] { center }));
            }
            foreach (var child in Children(element))
            {
                if (tapItem != null && child is View itemView && child.GetType().GetProperty("ItemData") != null)
                {
                    Item(itemView, "[item] ", TapAction(itemView) ?? (() => tapItem.Invoke(element, new[] { itemView.BindingContext })));
                    // A long press on the same row.
                    if (Hook(element, "HoldItem") is MethodInfo holdItem && Targets.Count > 0)
                    {
                        var context = itemView.BindingContext;
                        Targets[Targets.Count - 1].Hold = () => holdItem.Invoke(element, new[] { context });
                    }
                }
                else if (bindableItems && child is View bound && bound.IsVisible)
                    Item(bound, "[item] ", Enabled(bound.IsEnabled, TapAction(bound)));
                else
                    Walk(child);
            }
            if (Hook(element, "TapOutside") is MethodInfo tapOutside && element.GetType().GetProperty("IsOpen")?.GetValue(element) is true)
                Target("[tap outside the popup]", () => tapOutside.Invoke(element, null));
        }

        // One numbered line with the texts of a list item or a tappable view; what inside it
        // takes its own taps or typing follows on indented lines.
        void Item(View root, string mark, Action tap)
        {
            var texts = new List<string>();
            Texts(root, texts, images: false);
            if (texts.Count == 0) Texts(root, texts, images: true);
            // A tappable area with no text or image on show is not seen: only what it holds is.
            if (texts.Count == 0 && mark == "[tap] ")
            {
                foreach (var child in Children(root))
                    Walk(child);
                return;
            }
            Target(mark + string.Join(" | ", texts), tap);
            var wasInItem = inItem;
            inItem = true;
            indent++;
            foreach (var child in Children(root))
                Walk(child);
            indent--;
            inItem = wasInItem;
        }

        // The labels' texts in an item, or (for an item without any) its images' names.
        static void Texts(Element element, List<string> texts, bool images)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            if (element is Label label && !images)
            {
                var labelText = LabelText(label);
                if (!string.IsNullOrWhiteSpace(labelText)) texts.Add(labelText.Replace("\n", " "));
                return;
            }
            if (element is Image image && images)
            {
                if (image.Source != null) texts.Add("[image " + ImageName(image.Source) + "]");
                return;
            }
            if (element is View view && !(view is Layout || view is ContentView || view is ScrollView || view is Frame)) return;
            foreach (var child in Children(element))
                Texts(child, texts, images);
        }

        #endregion

        #region Lists

        void ShowList(ListView list)
        {
            if (list.HeaderElement != null) Walk(list.HeaderElement);
            if (list.IsPullToRefreshEnabled && list.RefreshAllowed)
                Target("[pull to refresh]", () => list.SendRefreshing());
            Busy |= list.IsRefreshing;
            // Every row is listed, not just those a device's screen would fit, so no row has to be
            // scrolled into view first.
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < cells.Count; g++)
                {
                    var group = cells.GetGroup(g);
                    if (group.HeaderContent != null) ShowCell(group.HeaderContent, null);
                    for (var i = 0; i < group.Count; i++)
                    {
                        var (groupIndex, index, cell) = (g, i, group[i]);
                        ShowCell(cell, () => list.NotifyRowTapped(groupIndex, index, cell));
                    }
                }
            }
            else
            {
                for (var i = 0; i < cells.Count; i++)
                {
                    var (index, cell) = (i, cells[i]);
                    ShowCell(cell, () => list.NotifyRowTapped(index, cell));
                }
            }
            if (list.FooterElement != null) Walk(list.FooterElement);
        }

        void ShowTable(TableView table)
        {
            foreach (var section in table.Root?.ToList() ?? new List<TableSection>())
            {
                Target(section.Title);
                foreach (var cell in section.ToList())
                    ShowCell(cell, () => table.Model.RowSelected(cell));
            }
        }

        void ShowCell(Cell cell, Action tap)
        {
            tap = Enabled(cell.IsEnabled, tap);
            switch (cell)
            {
                case ViewCell viewCell:
                    if (viewCell.View != null && viewCell.View.IsVisible)
                        Item(viewCell.View, tap == null ? "" : "[item] ", TapAction(viewCell.View) ?? tap);
                    return;
                case TextCell textCell:
                    Target((tap == null ? "" : "[item] ") + string.Join(" | ", new[] { textCell.Text, textCell.Detail }.Where(s => !string.IsNullOrEmpty(s))), tap);
                    return;
                case SwitchCell switchCell:
                    Target("[switch " + (switchCell.On ? "on" : "off") + "] " + switchCell.Text, () => switchCell.On = !switchCell.On);
                    return;
                case EntryCell entryCell:
                    Target("[entry] " + entryCell.Label + " " + entryCell.Placeholder + ": \"" + entryCell.Text + "\"",
                        type: s => { entryCell.Text = s; entryCell.SendCompleted(); });
                    return;
                default:
                    Target("[" + cell.GetType().Name + "]", tap);
                    return;
            }
        }

        // CollectionView and CarouselView: the platform makes the item views from ItemTemplate.
        void ShowCollection(ItemsView itemsView)
        {
            var items = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (itemsView is Xamarin.Forms.CarouselView carousel)
                items = items.Skip(carousel.Position).Take(1).ToList();
            if (items.Count == 0)
            {
                if (itemsView.EmptyView is View emptyView) Walk(emptyView);
                else if (itemsView.EmptyView != null) Target(itemsView.EmptyView.ToString());
                return;
            }
            // The platform recycles item views as the list scrolls. Here one view is made for each
            // item the first time it is seen and kept while the items view lives, and every item
            // is listed at once.
            var made = itemViews.GetOrCreateValue(itemsView);
            foreach (var item in items)
            {
                Action select = null;
                if (itemsView is SelectableItemsView selectable && selectable.SelectionMode == SelectionMode.Single)
                    select = () => selectable.SelectedItem = item;
                else if (itemsView is SelectableItemsView multiple && multiple.SelectionMode == SelectionMode.Multiple)
                    select = () => { if (!multiple.SelectedItems.Remove(item)) multiple.SelectedItems.Add(item); };
                if (itemsView.ItemTemplate == null || item == null)
                {
                    Target("[item] " + item, select);
                    continue;
                }
                if (!made.TryGetValue(item, out var view))
                {
                    var template = itemsView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : itemsView.ItemTemplate;
                    view = (View)template.CreateContent();
                    view.BindingContext = item;
                    itemsView.AddLogicalChild(view);
                    made[item] = view;
                }
                if (view.IsVisible) Item(view, "[item] ", TapAction(view) ?? select);
            }
        }

        #endregion

        #region Helpers

        // The children in the order they are seen: a grid's by row, then column.
        static IEnumerable<Element> Children(Element element)
        {
            var children = ((IElementController)element).LogicalChildren.ToList();
            return element is Grid ? children.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn).ToList() : children;
        }

        // A public method of a control stand-in (not of Xamarin.Forms itself).
        static MethodInfo Hook(Element element, string name)
            => element.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == name && m.DeclaringType.Assembly != typeof(View).Assembly);

        // A tap fires the recognizers that want one tap; a `tap` of the same view by the command
        // right after it is a second quick tap and fires the ones that want two (a double tap).
        static Action TapAction(View view)
        {
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            if (taps.Count == 0) return null;
            return () =>
            {
                var again = lastTapped.TryGetTarget(out var last) && last == view && lastTapStep == Screen.Steps - 1;
                var count = again && taps.Any(t => t.NumberOfTapsRequired == 2) ? 2 : 1;
                lastTapped.SetTarget(count == 1 ? view : null);
                lastTapStep = Screen.Steps;
                taps.Where(t => Math.Max(t.NumberOfTapsRequired, 1) == count).ToList().ForEach(t => t.SendTapped(view));
            };
        }

        static readonly WeakReference<View> lastTapped = new WeakReference<View>(null);
        static long lastTapStep;

        static Action Enabled(bool enabled, Action action) => enabled ? action : null;

        static Action<string> Enabled(bool enabled, Action<string> action) => enabled ? action : null;

        static string Disabled(bool enabled) => enabled ? "" : " (disabled)";

        static string LabelText(Label label)
        {
            var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text ?? "";
            return label.TextTransform == TextTransform.Uppercase ? text.ToUpperInvariant()
                : label.TextTransform == TextTransform.Lowercase ? text.ToLowerInvariant() : text;
        }

        static string ImageName(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.ToString(),
            FontImageSource font => "glyph " + font.Glyph,
            null => null,
            _ => "picture",
        };

        // Typing into a text box: it takes the focus, gets the text, and the keyboard's Done ends it.
        // Set by the `keys` command: typing leaves the focus in the box and presses no Done.
        public static bool KeepFocus;

        static void Type(InputView input, string value, Action completed)
        {
            var controller = (IVisualElementController)input;
            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            // The whole text replaces what the box held in one change, so TextChanged fires once
            // rather than once per key as with a device's keyboard, and nothing is appended to the
            // old text.
            input.Text = input.MaxLength >= 0 && value.Length > input.MaxLength ? value.Substring(0, input.MaxLength) : value;
            if (KeepFocus) return;
            completed();
            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        // The index of an item named by its text (any case) or its number counted from 1.
        public static int? Choose(IList<string> items, string answer)
        {
            answer = answer.Trim();
            for (var i = 0; i < items.Count; i++)
                if (string.Equals(items[i], answer, StringComparison.OrdinalIgnoreCase)) return i;
            if (int.TryParse(answer, out var number) && number >= 1 && number <= items.Count) return number - 1;
            return null;
        }

        #endregion
    }

    // A pick that names no item of the picker.
    sealed class PickException : Exception
    {
        public PickException(string item) : base("no such item: " + item) { }
    }
}

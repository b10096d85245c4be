// The dialogs on show, as the screen lists them and `answer` and `back` reach them: Forms' own
// alerts, action sheets and prompts (the MessagingCenter messages that Forms 5's Android platform
// turns into dialogs), the Acr.UserDialogs stand-in's open dialogs, the Android dialogs that
// ActivityThread keeps, and the camera or photo picker's request (answered with an image file's
// path). The one shown last is on top.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Acr.UserDialogs;
using Android.App;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using AButton = Android.Widget.Button;
using AEditText = Android.Widget.EditText;
using ATextView = Android.Widget.TextView;
using AView = Android.Views.View;

namespace Launcher
{
    static class Dialogs
    {
        sealed class Shown
        {
            public object Key;
            public string Text;
            public bool Toast;
            public Func<string, bool> Answer;
            public Action Back;
        }

        static readonly PropertyInfo cancelable = typeof(Dialog).GetProperty("Cancelable", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly object subscriber = new object();
        static readonly object photo = new object();
        static readonly List<Shown> forms = new List<Shown>();
        static readonly Dictionary<object, long> order = new Dictionary<object, long>(ReferenceEqualityComparer.Instance);
        static long next;

        public static void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, a) =>
            {
                var buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToList();
                Add(a, Describe("alert", buttons, a.Title, a.Message), buttons, i => a.SetResult(a.Accept != null && i == 0), () => a.SetResult(false));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, a) =>
            {
                var buttons = new[] { a.Destruction }.Concat(a.Buttons ?? Enumerable.Empty<string>()).Append(a.Cancel).Where(b => b != null).ToList();
                Add(a, Describe("action sheet", buttons, a.Title), buttons, i => a.SetResult(buttons[i]), () => a.SetResult(a.Cancel));
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, a) =>
            {
                var shown = new Shown { Key = a };
                shown.Back = () =>
                {
                    forms.Remove(shown);
                    a.SetResult(null);
                };
                shown.Text = Describe("prompt", new[] { a.Accept, a.Cancel }.Where(b => b != null), a.Title, a.Message,
                    a.Placeholder == null ? null : "(" + a.Placeholder + ")", string.IsNullOrEmpty(a.InitialValue) ? null : "\"" + a.InitialValue + "\"")
                    + "  -- answer with the text, or with \"" + a.Cancel + "\"";
                // Any text is taken as the answer, letters in a prompt with a numeric Keyboard
                // too, unlike Forms' Android prompt, whose edit box takes its input type from that
                // Keyboard; only MaxLength is applied.
                shown.Answer = answer =>
                {
                    forms.Remove(shown);
                    if (answer == a.Cancel) a.SetResult(null);
                    else a.SetResult(a.MaxLength >= 0 && answer.Length > a.MaxLength ? answer.Substring(0, a.MaxLength) : answer);
                    return true;
                };
                forms.Add(shown);
            });
        }

        static void Add(object key, string text, IList<string> buttons, Action<int> answer, Action back)
        {
            var shown = new Shown { Key = key, Text = text };
            shown.Answer = s =>
            {
                var i = Renderer.Choose(buttons, s);
                if (i == null) return false;
                forms.Remove(shown);
                answer(i.Value);
                return true;
            };
            shown.Back = () =>
            {
                forms.Remove(shown);
                back();
            };
            forms.Add(shown);
        }

        static string Describe(string kind, IEnumerable<string> buttons, params string[] texts)
            => string.Join("  ", new[] { "[" + kind + "]" }.Concat(texts.Where(t => !string.IsNullOrEmpty(t)))
                .Concat(buttons.Select((b, i) => "(" + (i + 1) + ") " + b)));

        // Every dialog on show, oldest first.
        static List<Shown> Open()
        {
            var all = new List<Shown>(forms);
            foreach (var dialog in UserDialogs.Open)
                all.Add(new Shown { Key = dialog, Text = dialog.ToString(), Toast = dialog.Kind == "toast", Answer = dialog.Answer });
            foreach (var dialog in ActivityThread.ShowingDialogs)
                all.Add(Android(dialog));
            if (Xamarin.Essentials.MediaPicker.Request != null)
                all.Add(new Shown
                {
                    Key = photo,
                    Text = "[" + Xamarin.Essentials.MediaPicker.Request + "]  -- answer with an image file's path, or \"cancel\"",
                    Answer = s => s.Equals("cancel", StringComparison.OrdinalIgnoreCase) ? Cancelled() : Xamarin.Essentials.MediaPicker.Answer(s),
                    Back = Xamarin.Essentials.MediaPicker.Cancel,
                });
            foreach (var shown in all)
                if (!order.ContainsKey(shown.Key)) order[shown.Key] = next++;
            foreach (var gone in order.Keys.Where(k => all.All(s => s.Key != k)).ToList())
                order.Remove(gone);
            return all.OrderBy(s => order[s.Key]).ToList();
        }

        static bool Cancelled()
        {
            Xamarin.Essentials.MediaPicker.Cancel();
            return true;
        }

        static Shown Top => Open().LastOrDefault(s => !s.Toast);

        public static void Render(Renderer screen)
        {
            var open = Open();
            if (open.Count == 0) return;
            screen.Line("--- dialogs (the last is on top) ---");
            foreach (var shown in open)
                screen.Line("  " + shown.Text);
            screen.Busy |= UserDialogs.Open.Any(d => d.Kind == "loading");
        }

        // Answers the top dialog; null when no dialog is open, false when the answer fits nothing.
        public static bool? Answer(string answer)
        {
            var top = Top;
            if (top == null) return null;
            return top.Answer(answer);
        }

        // Back goes to the top dialog first: true when there is one (it closes if it can).
        public static bool Back()
        {
            var top = Top;
            if (top == null) return false;
            top.Back?.Invoke();
            return true;
        }

        static Shown Android(Dialog dialog)
        {
            var options = AndroidViews(dialog.Window.DecorView, out var texts);
            return new Shown
            {
                Key = dialog,
                Text = Describe("dialog", options.Select(o => o.Text), texts.ToArray()),
                Answer = s =>
                {
                    var i = Renderer.Choose(options.Select(o => o.Text).ToList(), s);
                    if (i == null) return false;
                    options[i.Value].View.PerformClick();
                    return true;
                },
                Back = () =>
                {
                    if (cancelable?.GetValue(dialog) is true) dialog.Cancel();
                },
            };
        }

        // The texts of Android views, and what can be clicked (buttons, clickable rows) with its text.
        public static List<(string Text, AView View)> AndroidViews(AView root, out List<string> texts)
        {
            var options = new List<(string Text, AView View)>();
            var found = new List<string>();
            void Visit(AView view, List<string> into)
            {
                if (view.Visibility != ViewStates.Visible) return;
                if (view is AButton button)
                    options.Add((button.Text, button));
                else if (view is ViewGroup row && row.Clickable)
                {
                    var rowTexts = new List<string>();
                    for (var i = 0; i < row.ChildCount; i++) Visit(row.GetChildAt(i), rowTexts);
                    options.Add((string.Join(" ", rowTexts), row));
                }
                else if (view is AEditText edit)
                    into.Add("[edit] \"" + edit.Text + "\"");
                else if (view is ATextView label && !string.IsNullOrWhiteSpace(label.Text))
                    into.Add(label.Text);
                else if (view is ViewGroup group)
                    for (var i = 0; i < group.ChildCount; i++) Visit(group.GetChildAt(i), into);
            }
            Visit(root, found);
            texts = found;
            return options;
        }
    }
}

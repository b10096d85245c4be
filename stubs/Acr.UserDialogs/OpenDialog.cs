// Stand-in for the Acr.UserDialogs package: one dialog on show, as the host sees it (kind, title,
// message, buttons, whether it takes typed input) and answers it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Acr.UserDialogs
{
    public sealed class OpenDialog : IDisposable
    {
        // Given the chosen button's index (-1 when the answer is no button) and the answer text, returns
        // what the answer does, or null when the answer does not fit the dialog.
        readonly Func<int, string, Action> accept;

        internal OpenDialog(string kind, string title, string message, IEnumerable<string> buttons, bool takesInput,
                            Func<int, string, Action> accept)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = (buttons ?? Enumerable.Empty<string>()).Where(b => !string.IsNullOrEmpty(b)).ToArray();
            TakesInput = takesInput;
            this.accept = accept;
        }

        // "alert", "confirm", "date", "loading" or "toast".
        public string Kind { get; }

        public string Title { get; internal set; }

        public string Message { get; }

        public IReadOnlyList<string> Buttons { get; }

        // The answer may also be typed text (a date for "date"), not only a button.
        public bool TakesInput { get; }

        public bool IsOpen => UserDialogs.Contains(this);

        // Answers with a button's text (any case) or its number counted from 1, or, for a dialog that
        // takes input, the typed text. The dialog closes and its action runs; false (dialog left open)
        // when the answer fits nothing or the dialog is already closed.
        public bool Answer(string answer)
        {
            var text = answer?.Trim() ?? "";
            var index = -1;
            for (var i = 0; i < Buttons.Count; i++)
                if (string.Equals(Buttons[i], text, StringComparison.OrdinalIgnoreCase)) { index = i; break; }
            if (index < 0 && int.TryParse(text, out var number) && number >= 1 && number <= Buttons.Count)
                index = number - 1;
            var action = accept(index, text);
            if (action == null || !UserDialogs.Remove(this)) return false;
            action();
            return true;
        }

        // Closes the dialog without an answer.
        public void Close() => UserDialogs.Remove(this);

        public void Dispose() => Close();

        public override string ToString()
        {
            var parts = new List<string> { "[" + Kind + "]" };
            if (!string.IsNullOrEmpty(Title)) parts.Add(Title);
            if (!string.IsNullOrEmpty(Message)) parts.Add(Message);
            parts.AddRange(Buttons.Select((b, i) => "(" + (i + 1) + ") " + b));
            if (TakesInput) parts.Add("(or type an answer)");
            return string.Join("  ", parts);
        }
    }
}

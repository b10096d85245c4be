// Stand-in for Mono.Android's Android.Text input types and Android.Text.Method key listeners.
using System;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        NumberFlagSigned = 0x1000,
        NumberFlagDecimal = 0x2000,
    }
}

namespace Android.Text.Method
{
    public interface IKeyListener
    {
        InputTypes InputType { get; }
    }

    // Accepts only the characters it was made with.
    public class DigitsKeyListener : Java.Lang.Object, IKeyListener
    {
        readonly string accepted;

        DigitsKeyListener(string accepted) { this.accepted = accepted; }

        public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener(accepted);

        public InputTypes InputType => InputTypes.ClassNumber
            | (accepted.Contains('-') ? InputTypes.NumberFlagSigned : 0)
            | (accepted.Contains('.') || accepted.Contains(',') ? InputTypes.NumberFlagDecimal : 0);

        internal string Filter(string text)
        {
            var kept = new System.Text.StringBuilder();
            foreach (var c in text ?? "") if (accepted.IndexOf(c) >= 0) kept.Append(c);
            return kept.ToString();
        }
    }
}

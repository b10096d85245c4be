using Xamarin.Forms;

namespace Core.Utility.Behavior
{
    /// <summary>
    /// When the user completes the entry this behavior is attached to (the keyboard's return key),
    /// focus moves to NextEntry.
    /// </summary>
    public class NextEntryBehavior : Behavior<Entry>
    {
        public Entry NextEntry { get; set; }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.Completed += OnCompleted;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.Completed -= OnCompleted;
            base.OnDetachingFrom(bindable);
        }

        void OnCompleted(object sender, System.EventArgs e)
        {
            NextEntry?.Focus();
        }
    }
}

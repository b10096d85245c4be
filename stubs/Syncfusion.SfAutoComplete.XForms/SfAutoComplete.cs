// Stand-in for the Syncfusion SfAutoComplete control: an Entry with a list of the DataSource
// entries that start with the typed text; tapping one puts it in the Entry.
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfAutoComplete.XForms
{
    public class SfAutoComplete : ContentView
    {
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfAutoComplete),
            propertyChanged: (b, o, n) => ((SfAutoComplete)b).ShowSuggestions());
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfAutoComplete), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfAutoComplete)b).ShowSuggestions());

        readonly StackLayout suggestions = new StackLayout();

        public SfAutoComplete()
        {
            var entry = new Entry();
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            Content = new StackLayout { Children = { entry, suggestions } };
        }

        public IEnumerable DataSource { get => (IEnumerable)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        void ShowSuggestions()
        {
            suggestions.Children.Clear();
            var text = Text ?? "";
            if (text.Length == 0 || DataSource == null)
                return;
            // Suggestions use each item's ToString and skip an exact match; Syncfusion shows them
            // in a drop-down popup and can display a member named by DisplayMemberPath, which this
            // stub does not have.
            foreach (var item in DataSource.Cast<object>().Select(i => i?.ToString()).Where(s => s != null && s != text && s.StartsWith(text, System.StringComparison.CurrentCultureIgnoreCase)))
                suggestions.Children.Add(new Button { Text = item, Command = new Command(() => Text = item) });
        }
    }
}

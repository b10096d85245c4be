// Stand-in for the Syncfusion SfBusyIndicator control: a Forms ActivityIndicator running while
// IsBusy, with an optional title under it.
using Xamarin.Forms;

namespace Syncfusion.SfBusyIndicator.XForms
{
    public class SfBusyIndicator : ContentView
    {
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(SfBusyIndicator), true);
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SfBusyIndicator));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfBusyIndicator), Color.Default);

        public SfBusyIndicator()
        {
            // A platform ActivityIndicator spinner is used in place of Syncfusion's animations;
            // this stub has no AnimationType, so the indicator's look cannot be chosen.
            var indicator = new ActivityIndicator();
            indicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(IsBusy), source: this));
            indicator.SetBinding(ActivityIndicator.ColorProperty, new Binding(nameof(TextColor), source: this));
            var title = new Label { HorizontalTextAlignment = TextAlignment.Center };
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            title.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            Content = new StackLayout { Children = { indicator, title } };
        }

        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    }
}

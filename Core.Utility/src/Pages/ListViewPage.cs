/*
 * Base content page with a bindable Subtitle, an empty back button title and a white background.
 */
using Xamarin.Forms;

namespace Core.Utility.Pages
{
    public class ListViewPage : ContentPage
    {
        #region Property
        public string Subtitle
        {
            get => (string)GetValue(SubtitleProperty);
            set => SetValue(SubtitleProperty, value);
        }

        /// <summary>
        /// Binds two-way by default and starts as null.
        /// </summary>
        public static readonly BindableProperty SubtitleProperty = BindableProperty.Create("Subtitle", typeof(string), typeof(ListViewPage), default(string), BindingMode.TwoWay);
        #endregion

        public ListViewPage()
        {
            NavigationPage.SetBackButtonTitle(this, "");
            BackgroundColor = Color.White;
        }

        /// <summary>
        /// Empty hook that subclasses can override.
        /// </summary>
        public virtual void OnPageDisposing() { }
    }

}

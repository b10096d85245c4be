using Xamarin.Forms;

namespace Core.Utility.Custom
{
    /// <summary>
    /// TableView for forms; IsSeparatorVisible tells the platform renderer whether to draw lines
    /// between the cells.
    /// </summary>
    public class CustomTableView : TableView
    {
        public static readonly BindableProperty IsSeparatorVisibleProperty =
            BindableProperty.Create(nameof(IsSeparatorVisible), typeof(bool), typeof(CustomTableView), true);

        public bool IsSeparatorVisible
        {
            get => (bool)GetValue(IsSeparatorVisibleProperty);
            set => SetValue(IsSeparatorVisibleProperty, value);
        }
    }
}

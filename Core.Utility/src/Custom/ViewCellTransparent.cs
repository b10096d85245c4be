using Xamarin.Forms;

namespace Core.Utility.Custom
{
    /// <summary>
    /// ViewCell that shows no selection highlight: its content keeps a transparent background.
    /// </summary>
    public class ViewCellTransparent : ViewCell
    {
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (View != null)
            {
                View.BackgroundColor = Color.Transparent;
            }
        }
    }
}

using Xamarin.Forms;

namespace Core.Utility.Custom
{
    /// <summary>
    /// ViewCell with custom content (View) whose Tapped event is raised when the row is tapped.
    /// </summary>
    public class CustomViewCell : ViewCell
    {
    }
}

namespace Core.Utility.Popup
{
    /// <summary>
    /// Root layout of a page that shows PopupDialog popups over its content (Content).
    /// </summary>
    public class PopupLayout : Syncfusion.SfPopupLayout.XForms.PopupLayout
    {
    }
}

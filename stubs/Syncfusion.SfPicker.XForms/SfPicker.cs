// Stand-in for the Syncfusion SfPicker control: a Forms Picker.
using Xamarin.Forms;

namespace Syncfusion.SfPicker.XForms
{
    public class SfPicker : Picker
    {
    }
}

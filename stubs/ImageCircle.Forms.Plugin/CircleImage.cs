// Stand-in for the ImageCircle.Forms.Plugin package: CircleImage is a Forms Image shown in a circle.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
    }
}

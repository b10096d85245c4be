using SmartRock.Annotations;
using Xamarin.Forms;

namespace SmartRock.Scene.ListSRMIxesDefinitions
{
}

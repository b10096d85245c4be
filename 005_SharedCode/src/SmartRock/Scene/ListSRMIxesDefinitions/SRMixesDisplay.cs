using SmartRock.Annotations;
using SmartRock.Controls;
using Xamarin.Forms;

namespace SmartRock.Scene.ListSRMIxesDefinitions
{
}

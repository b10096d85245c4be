using Xamarin.Forms;

using SmartRock.Annotations;
using SharedCode.UI.Scene.ListProducerMixes;


namespace SmartRock.Scene.ListSRMIxesDefinitions
{
}

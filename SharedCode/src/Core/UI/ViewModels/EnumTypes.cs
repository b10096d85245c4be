/*
 * Small enums for navigation open style, detail and mix screen modes, and offline or online sensor
 * data.
 */
namespace Core.UI.ViewModels
{
    public enum NavigationPageOpenType { NavigationPage, ModalPage }
    public enum DetailPageOpenType { View, Create, Edit , Select , ViewFullImage}
    public enum SRMixesPageOpenType { Edit, Selection, View }
    public enum SCMixesPageOpenType { Selection , View }
    public enum SensorDataType {OffLine , Online }
}

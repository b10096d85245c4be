/*
 * Navigation from the section list. The new section form, the sensor list and the access request
 * each receive the next screen's data store, and a support dialog is shown for a section given its
 * name and UUID.
 */
using Core.UI.Scene.NewSection;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.EditProfile;
using SharedCode.UI.Scene.ListSensors;

namespace Core.UI.Scene.ListSections
{
    public interface ListSectionsRoutingLogic : IRouter
    {
        void RouteToNewSection(NewSectionDataStore nextDataStore);
        void DisplaySupportDialog(string sectionName, string sectionUUID);
        void RouteToListSensors(ListSensorsDataStore nextDataStore);
        void RouteToRequestAccess(EditProfileDataStore nextDataStore);

    }
}

/*
 * Section form routing: to sensors for a given Section, or to the image editor with its data
 * store.
 */
using Core.DAL.DBModel;
using Core.UI.Scene.EditImage;
using SharedCode.UI.Models;

namespace Core.UI.Scene.NewSection
{
    public interface NewSectionRoutingLogic : IRouter
    {
        void RouteToSensors(Section newSection);
        void RouteToEditImage(EditImageDataStore editImageDataStore);
    }
}

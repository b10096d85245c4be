/*
 * Moves the new-section scene to other pages: RouteBack and RouteToEditImage use ScenePage's own
 * navigation stack, while the image and sensor routes ask the located navigation service for a
 * page by name, passing along the view model or section.
 */
using Core.DAL.DBModel;
using Core.UI.Scene.EditImage;
using Core.UI.ViewModels;
using Core.Utility;
using Core.Utility.Services;
using System;
using Xamarin.Forms;

namespace Core.UI.Scene.NewSection
{
    public class NewSectionRouter : NewSectionRoutingLogic, SharedCode.UI.Models.IRouter, NewSectionDataPassing
    {
        public NewSectionDataStore DataStore { get; set; }
        public NewSectionRouter()
        {
        }

        // MARK: Routing
        public Page ScenePage { get; set; }

        public void RouteBack()
        {
            // The pop is not awaited, so RouteBack returns before the modal closes.
            ScenePage.Navigation.PopModalAsync();
        }

        public void RouteToEditImage(EditImageDataStore editImageDataStore)
        {
            var editProjectPage = new EditImagePage(editImageDataStore);
            ScenePage.Navigation.PushAsync(editProjectPage, true);
        }

        public void RouteToImagePage(NewSectionViewModel newSectionViewModel)
        {
            ServiceLocator.GetService<INavigationService>().NavigateAsync("Image", newSectionViewModel);
        }
        public async void RouteToSensors(Section newSection)
        {
            await ServiceLocator.GetService<INavigationService>().NavigateAsync("Sensors", newSection);
        }
    }
}

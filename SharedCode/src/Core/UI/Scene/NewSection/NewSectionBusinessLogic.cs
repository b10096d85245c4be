/*
 * Interactor contract for the section form. It covers load and save, setting or editing a photo,
 * and accepting image bytes together with a delete flag. It also has a demo and read-only check
 * and an asynchronous cancel.
 */
using Core.DAL.DBModel;
using SharedCode.UI.Models;
using Core.UI.DisplayImageWithLinkScene.NewSection;
using System.Threading.Tasks;

namespace Core.UI.Scene.NewSection
{
    public interface NewSectionBusinessLogic : IDetailInteractor
	{
        NewSectionDisplayLogic Presenter { get; set; }
		NewSectionRoutingLogic Router { get; set; }
		void LoadSection();
		void Save();
        void SetPhoto();
        void EditPhoto();

        void SetImageBytes(byte[] imageBytes, bool isDelete);

        void CheckDemoAndReadyOnly();
        Task CancelAsync();
    }
}

/*
 * Opens the new-project scene through its router and interactor, as the projects page does, and
 * checks when its bottom button can save and what a save writes through the DAL. Open pushes the
 * page modally and raises its appearing; Stored adds a project to the database first, so the form
 * opens on it for editing. A new project needs a non-blank name, an edited one a difference from
 * its stored values, and a demo project stays read-only.
 */
using System.Linq;
using System.Threading.Tasks;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.Scene.NewProject;
using Xamarin.Forms;
using ListSectionsPage = SharedCode.UI.Scene.ListSections.ListSectionsPage;
using Xunit;

namespace Tests.SharedCode
{
    /// <summary>
    /// The project form: when its save button is enabled, and what a save stores.
    /// </summary>
    public class NewProjectTests : IClassFixture<SceneFixture>
    {
        readonly DALServiceManager _dal;

        public NewProjectTests()
        {
            SceneFixture.Start();
            _dal = DALServiceManager.UISingleton();
        }

        /// <summary>
        /// Opens the form as the projects page does (modal, in its own navigation page) and shows it.
        /// </summary>
        static NewProjectPage Open(Project project = null)
        {
            var page = new NewProjectPage(new NewProjectRouter { DataStore = new NewProjectInteractor { Project = project } });
            // The modal navigation page gives the save a modal to close and a navigation stack on
            // which the sections page is pushed.
            Application.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(page));
            page.SendAppearing();
            return page;
        }

        static bool CanSave(NewProjectPage page)
        {
            return page.Presenter.BottomButtonCommand.CanExecute(null);
        }

        Project Stored(string name, string address)
        {
            var project = new Project { Name = name, LocationAddress = address };
            Assert.True(_dal.Add(project));
            return project;
        }

        [Fact]
        public void ANewProjectNeedsANameToBeSaved()
        {
            var page = Open();
            Assert.False(CanSave(page));

            // A name of spaces only does not count as a name.
            page.Presenter.FormFields.Name = "   ";
            Assert.False(CanSave(page));

            page.Presenter.FormFields.Name = "Quay";
            Assert.True(CanSave(page));
        }

        [Fact]
        public void AnEditedProjectNeedsAChangeToBeSaved()
        {
            var page = Open(Stored("Quay", "Dock 1"));
            Assert.Equal("Dock 1", page.Presenter.FormFields.LocationAddress);
            // The form was filled from the stored project and nothing differs yet.
            Assert.False(CanSave(page));

            page.Presenter.FormFields.LocationAddress = "Dock 2";
            Assert.True(CanSave(page));

            page.Presenter.FormFields.LocationAddress = "Dock 1";
            // Restoring the stored address disables saving again: the fields are compared with the
            // stored values, not merely marked as touched.
            Assert.False(CanSave(page));
        }

        [Fact]
        public void APickedPositionIsAChangeShownWithTwoDecimals()
        {
            var page = Open(Stored("Quay", "Dock 1"));

            // Rounded, not cut: 59.91234 shows as 59.91 and 10.7456 as 10.75.
            page.Presenter.SetLatLong(59.91234, 10.7456);

            Assert.Equal("(59.91, 10.75)", page.Presenter.FormFields.LatLong);
            Assert.True(CanSave(page));
        }

        [Fact]
        public void ADemoProjectIsOnlyForViewing()
        {
            var demo = Stored("Demo quay", "Dock 1");
            _dal.Update(demo, false);
            demo.IsDemo = true;
            Assert.True(_dal.CommitTransaction());
            NewProjectPage page = null;

            // The dialogs opened while the form opens are collected and closed, so the
            // viewing-only notice does not stay open for later tests.
            var shown = SceneFixture.DialogsDuring(() => page = Open(demo));
            // Even after a rename the demo project's form cannot be saved.
            page.Presenter.FormFields.Name = "Renamed";

            Assert.Contains("The project \"Demo quay\" is shared with you for viewing only.", shown);
            Assert.False(page.Presenter.FormFields.IsEditable);
            Assert.False(CanSave(page));
        }

        [Fact]
        public async Task SavingStoresTheTrimmedName()
        {
            var page = Open();
            page.Presenter.FormFields.Name = "  Quay wall  ";
            page.Presenter.FormFields.LocationAddress = "Dock 3";

            page.Presenter.BottomButtonCommand.Execute(null);

            // The interactor keeps the project the save created, which is then read back from the
            // database by its UUID.
            var created = ((NewProjectDataStore)page.Presenter.Interactor).CreatedProject;
            Assert.NotNull(created);
            var stored = _dal.GetProjectByUUID(created.UUID);
            Assert.Equal("Quay wall", stored.Name);
            Assert.Equal("Dock 3", stored.LocationAddress);
            // The form closes and the new project's sections open.
            await SceneFixture.Until(() => page.Navigation.NavigationStack.LastOrDefault() is ListSectionsPage);
            // Besides pushing the sections page, the save closed the modal form.
            Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);
        }
    }
}

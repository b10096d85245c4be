/*
 * Drives the section form's view model against the shared UI store. Each test's constructor starts
 * the scene fixture and stores a new project. CanSave reads whether the bottom button's command
 * may run. The tests cover the conditions that keep saving off, the save that stores a section and
 * routes to "Sensors", and the migration of V1 image links into the store.
 */
using System.Linq;
using System.Threading.Tasks;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.Views;
using Core.Utility;
using Xunit;

namespace Tests.SharedCode
{
    /// <summary>
    /// The section form (route "NewSection"): when its save button is enabled, and what it saves.
    /// </summary>
    public class NewSectionTests : IClassFixture<SceneFixture>
    {
        readonly DALServiceManager _dal;
        /// <summary>
        /// xUnit makes a new instance for each test, so every test has a project of its own in the
        /// shared store.
        /// </summary>
        readonly Project _project = new Project { Name = "Harbour" };

        public NewSectionTests()
        {
            SceneFixture.Start();
            _dal = DALServiceManager.UISingleton();
            Assert.True(_dal.Add(_project));
        }

        static bool CanSave(NewSectionPage page)
        {
            // The enabled state of the save button is the CanExecute of its command.
            return page.ViewModel.BottomButtonCommand.CanExecute(null);
        }

        [Fact]
        public void ANewSectionNeedsANameThatIsNotBlank()
        {
            var page = new NewSectionPage(_project);
            Assert.False(CanSave(page));

            page.ViewModel.Name = "   ";
            Assert.False(CanSave(page));

            page.ViewModel.Name = "Deck";
            Assert.True(CanSave(page));
        }

        [Fact]
        public void AnEditedSectionNeedsAChange()
        {
            var section = new Section { Name = "Deck", Comment = "east" };
            Assert.True(_dal.AddSectionToProject(section, _project));
            // A page opened on a stored section starts from its stored values, so it cannot be
            // saved until one of them changes.
            var page = new NewSectionPage(section);
            Assert.False(CanSave(page));

            page.ViewModel.Comment = "west";
            Assert.True(CanSave(page));
        }

        [Fact]
        public void SectionsOfAnArchivedProjectCannotBeSaved()
        {
            // The project is archived before the page opens, so even a valid name leaves saving
            // off.
            Assert.True(_dal.Archive(_project));
            var page = new NewSectionPage(_project);

            page.ViewModel.Name = "Deck";

            Assert.False(CanSave(page));
        }

        [Fact]
        public void AUserWithoutTheEditRightCannotSave()
        {
            SceneFixture.SignInAsViewer();
            var page = new NewSectionPage(_project);

            page.ViewModel.Name = "Deck";

            Assert.False(CanSave(page));
        }

        [Fact]
        public async Task SavingANewSectionStoresItInTheProjectAndOpensItsSensors()
        {
            var navigation = SceneFixture.Navigation();
            // Navigation registers the recording service before the page is built, so the save's
            // route to "Sensors" is recorded on it.
            await navigation.NavigateAsync("NewSection", _project);
            var page = new NewSectionPage(_project);
            page.ViewModel.Name = "Deck";
            page.ViewModel.Comment = "east";

            page.ViewModel.BottomButtonCommand.Execute(null);

            // The save finishes on background work; Until polls every 20 ms for up to 15 s.
            await SceneFixture.Until(() => navigation.CurrentKey == "Sensors");
            // Sections marked deleted are left out, so exactly one live section must be found.
            var section = Assert.Single(_dal.GetProjectByUUID(_project.UUID).Sections.Where(s => !s.IsDeleted));
            Assert.Equal(("Deck", "east"), (section.Name, section.Comment));
            // The route to "Sensors" carries the saved section as its first value.
            Assert.Equal(section.UUID, ((Section)navigation.CurrentObject[0]).UUID);
        }

        /// <summary>
        /// A V1 store's section images are files of the images folder; the migration moves them
        /// into the store, and a missing one does not hold it.
        /// </summary>
        [Fact]
        public async Task AV1SectionImageMovesIntoTheStoreAndAMissingOneDoesNotHoldTheMigration()
        {
            // What the head sets before any file call.
            GlobalValues.RootPath = GlobalValues.RootPath ?? TestSetup.DataFolder;
            var deck = new Section { Name = "Deck" };
            var pier = new Section { Name = "Pier" };
            Assert.True(_dal.AddSectionToProject(deck, _project));
            Assert.True(_dal.AddSectionToProject(pier, _project));
            // Only the deck gets an image file; the pier's link has no file behind it.
            Assert.NotNull(await FileManager.SaveImageToSmartRockAsync(new byte[] { 1, 2, 3 }, "deck-v1"));
            Assert.True(_dal.StartTransaction());
            // Both V1 links are set inside one transaction, with the ".section" ending.
            deck.ImageLink = "deck-v1.section";
            pier.ImageLink = "pier-v1.section";
            Assert.True(_dal.CommitTransaction());

            var migration = _dal.MigrateDBV1ToV2();

            // WhenAny returns the migration only if it ends within 5 s. If the missing pier image
            // holds the migration, the delay wins and the assertion fails.
            Assert.Same(migration, await Task.WhenAny(migration, Task.Delay(5000)));
            // After the migration, the link has lost its ending and the image bytes are in the
            // store.
            Assert.Equal("deck-v1", deck.ImageLink);
            Assert.Equal(new byte[] { 1, 2, 3 }, deck.Image.ImageBytes);
        }
    }
}

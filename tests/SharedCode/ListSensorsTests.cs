using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.BLE.Models;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.Utility.Properties;
using Core.Utility.Views;
using SharedCode.UI.Scene.ListSensors;
using SharedCode.UI.Scene.NewSensor;
using SharedCode.UI.Scene.ScanBLESensors;
using SharedCode.UI.Scene.ScanQRCode;
using SharedCode.UI.Scene.ViewSensorData;
using SharedCode.Utility.CustomRender.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Tests.SharedCode
{
    /// <summary>
    /// The sort options of a section's sensor list, adding a sensor by its QR code, and finding a
    /// tagged sensor near by.
    /// </summary>
    public class ListSensorsTests : IClassFixture<SceneFixture>
    {
        readonly DALServiceManager _dal;
        readonly Section _section;

        public ListSensorsTests()
        {
            SceneFixture.Start();
            _dal = DALServiceManager.UISingleton();
            var project = new Project { Name = "Harbour" };
            Assert.True(_dal.Add(project));
            _section = new Section { Name = "Pier" };
            Assert.True(_dal.AddSectionToProject(_section, project));
        }

        /// <summary>
        /// Tags the sensors (name, created, data updated) and opens the section's list as the
        /// sections page does.
        /// </summary>
        ListSensorsPresenter Open(params (string Name, long Created, long Updated)[] sensors)
        {
            var mac = 0;
            foreach (var (name, created, updated) in sensors)
            {
                var sensor = new Sensor { Name = name, MacAddress = "CC:00:00:00:00:0" + ++mac };
                Assert.True(_dal.AddSensorToSection(sensor, _section));
                _dal.Update(sensor, false);
                sensor.CreatedAt = created;
                sensor.DataUpdatedAt = updated;
                Assert.True(_dal.CommitTransaction());
            }
            var page = new ListSensorsPage(new ListSensorsRouter { DataStore = new ListSensorsInteractor { Section = _section } });
            return (ListSensorsPresenter)page.BindingContext;
        }

        static string[] Names(ListSensorsPresenter presenter)
        {
            return presenter.AllItems.Select(item => item.DBEntity.Name).ToArray();
        }

        [Fact]
        public void NameOrderIsAlphabeticalAndIsRemembered()
        {
            var presenter = Open(("delta", 1, 1), ("alpha", 2, 2), ("charlie", 3, 3), ("bravo", 4, 4));
            AppProperties.Instance().SortPreferences = (int)SortSensor.LAST_TAGGED;

            presenter.Interactor.SortSensorList(SortSensor.NAME);

            Assert.Equal(new[] { "alpha", "bravo", "charlie", "delta" }, Names(presenter));
            Assert.Equal((int)SortSensor.NAME, AppProperties.Instance().SortPreferences);
        }

        [Fact]
        public void LastUpdatedPutsTheNewestDataFirst()
        {
            var presenter = Open(("a", 1, 1700000200), ("b", 2, 1700000300), ("c", 3, 1700000100));

            presenter.Interactor.SortSensorList(SortSensor.LAST_UPDATED);

            Assert.Equal(new[] { "b", "a", "c" }, Names(presenter));
        }

        [Fact]
        public void LastTaggedPutsTheNewestSensorFirst()
        {
            var presenter = Open(("a", 1700000200, 3), ("b", 1700000100, 2), ("c", 1700000300, 1));

            presenter.Interactor.SortSensorList(SortSensor.LAST_TAGGED);

            Assert.Equal(new[] { "c", "a", "b" }, Names(presenter));
        }

        [Fact]
        public void AnEmptyListKeepsTheRememberedOrder()
        {
            var presenter = Open();
            AppProperties.Instance().SortPreferences = (int)SortSensor.LAST_UPDATED;

            presenter.Interactor.SortSensorList(SortSensor.NAME);

            Assert.Empty(presenter.AllItems);
            Assert.Equal((int)SortSensor.LAST_UPDATED, AppProperties.Instance().SortPreferences);
        }

        [Fact]
        public async Task AScannedQRCodeOpensTheNewSensorPageForItsMac()
        {
            var navigation = Application.Current.MainPage.Navigation;
            var page = new ScanQRCodePage(new ScanQRCodeRouter { DataStore = new ScanQRCodeInteractor { section = _section } });
            await navigation.PushAsync(page);
            // The platform gives the page's camera view the head's scanner, as on the phone.
            Platform.CreateRendererWithContext(page, Android.App.Application.Context);
            var camera = page.FindByName<QRCodeView>("QRCodeView");
            Assert.IsType<QRCodeScanner>(Platform.GetRenderer(camera));

            // What the scanner hands on when it decodes a sensor's code.
            camera.Scanned("c44f331a2b3c");

            await SceneFixture.Until(() => navigation.ModalStack.LastOrDefault() is NavigationPage modal && modal.CurrentPage is NewSensorPage);
            var opened = (NewSensorPage)((NavigationPage)navigation.ModalStack.Last()).CurrentPage;
            Assert.Equal("C4:4F:33:1A:2B:3C", opened.Presenter.DataStore.MacAddress);
            Assert.Equal(_section.UUID, opened.Presenter.DataStore.Section.UUID);
        }

        [Fact]
        public async Task FindSensorsOpensTheSensorTaggedInTheUsersCompanyProject()
        {
            Account.Current.CopyFrom(new Account(AccountType.Extended) { UUID = "owner-1", UserName = "owner", IsAnonymous = false, CompanyUUID = "company-1" });
            var project = new Project { Name = "Quay", CompanyUUID = "company-1" };
            Assert.True(_dal.Add(project));
            var section = new Section { Name = "Wall" };
            Assert.True(_dal.AddSectionToProject(section, project));
            var sensor = new Sensor { Name = "wall 1", MacAddress = "CC:00:00:00:02:01" };
            Assert.True(_dal.AddSensorToSection(sensor, section));
            var navigation = Application.Current.MainPage.Navigation;
            var page = new ScanBLESensorsPage(new ScanBLESensorsRouter { DataStore = new ScanBLESensorsInteractor() });
            await navigation.PushAsync(page);

            await ((ScanBLESensorsPresenter)page.BindingContext).Interactor.ClickOnItem(new DisplayedBLESensor
            {
                Device = new SmartRockDevice { MacAddress = "cc:00:00:00:02:01", ModelNumber = "900130" }
            });

            var opened = Assert.IsType<ViewSensorDataPage>(navigation.NavigationStack.Last());
            Assert.Equal(sensor.UUID, ((ViewSensorDataPresenter)opened.BindingContext).DataStore.Sensor.UUID);
        }
    }
}

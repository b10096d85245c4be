/*
 * Exercises a section's sensor list through its pages, presenters and interactors: each test
 * stores data through the DAL singleton, drives the scene as a tap or menu pick would, then reads
 * the result back from the same DAL. The constructor starts the shared scene and stores a fresh
 * project and section. Open fills that section with tagged sensors and builds the list page, whose
 * binding context is the presenter under test. WithData adds readings and a mix, and PickForAll
 * runs a menu entry for every row; the sorting, menu, report and gradient tests build on these.
 * The remembered sort order lives in AppProperties rather than in the test, so tests that depend
 * on it set it first.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.BLE.Models;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.Scene.SR3Tutorials;
using Core.UI.SyncTasks;
using Core.Utility;
using Core.Utility.Properties;
using Core.Utility.Services;
using Core.Utility.Views;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.DisplayGradientGraph;
using SharedCode.UI.Scene.ListSCMixes;
using SharedCode.UI.Scene.ListSensors;
using SharedCode.UI.Scene.ListThresholds;
using SharedCode.UI.Scene.NewGradient;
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
    /// A section's sensor list: its sort options, its menus (mix, threshold, delete, report), the
    /// sensor data page and the gradients made from its sensors, adding a sensor by its QR code,
    /// and finding a tagged sensor near by.
    /// </summary>
    public class ListSensorsTests : IClassFixture<SceneFixture>
    {
        /// <summary>
        /// Every arrange step and every read-back goes through this one UI singleton, so what a
        /// page stores is what the assertions see.
        /// </summary>
        readonly DALServiceManager _dal;
        readonly Section _section;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own project "Harbour"
        /// and section "Pier"; the report test's "Project name,Harbour" line comes from here.
        /// </summary>
        public ListSensorsTests()
        {
            SceneFixture.Start();
            _dal = DALServiceManager.UISingleton();
            var project = new Project { Name = "Harbour" };
            Assert.True(_dal.Add(project));
            _section = new Section { Name = "Pier" };
            // The section is tied to the project, so the sensors added to it later belong to
            // "Harbour".
            Assert.True(_dal.AddSectionToProject(_section, project));
        }

        /// <summary>
        /// Tags the sensors (name, created, data updated) and opens the section's list as the
        /// sections page does.
        /// </summary>
        ListSensorsPresenter Open(params (string Name, long Created, long Updated)[] sensors)
        {
            // The counter gives each sensor its own address: the first is CC:00:00:00:00:01, the
            // fourth CC:00:00:00:00:04.
            var mac = 0;
            foreach (var (name, created, updated) in sensors)
            {
                var sensor = new Sensor { Name = name, MacAddress = "CC:00:00:00:00:0" + ++mac };
                Assert.True(_dal.AddSensorToSection(sensor, _section));
                // CreatedAt and DataUpdatedAt are changed between Update and CommitTransaction, so
                // the commit writes them; the sort tests depend on these stored values.
                _dal.Update(sensor, false);
                sensor.CreatedAt = created;
                sensor.DataUpdatedAt = updated;
                Assert.True(_dal.CommitTransaction());
            }
            // The page sets its presenter as BindingContext, which is why the cast below can
            // return it.
            var page = new ListSensorsPage(new ListSensorsRouter { DataStore = new ListSensorsInteractor { Section = _section } });
            return (ListSensorsPresenter)page.BindingContext;
        }

        static string[] Names(ListSensorsPresenter presenter)
        {
            // Reads the rows in display order, so comparing the result with an array checks the
            // sort itself.
            return presenter.AllItems.Select(item => item.DBEntity.Name).ToArray();
        }

        [Fact]
        public void NameOrderIsAlphabeticalAndIsRemembered()
        {
            // Created times 1 to 4 would order these as bravo, charlie, alpha, delta when newest
            // comes first. Setting LAST_TAGGED beforehand lets the last assertion show that
            // sorting by name replaced the stored preference.
            var presenter = Open(("delta", 1, 1), ("alpha", 2, 2), ("charlie", 3, 3), ("bravo", 4, 4));
            AppProperties.Instance().SortPreferences = (int)SortSensor.LAST_TAGGED;

            presenter.Interactor.SortSensorList(SortSensor.NAME);

            Assert.Equal(new[] { "alpha", "bravo", "charlie", "delta" }, Names(presenter));
            Assert.Equal((int)SortSensor.NAME, AppProperties.Instance().SortPreferences);
        }

        [Fact]
        public void LastUpdatedPutsTheNewestDataFirst()
        {
            // Only the updated times differ in rank here: 300 > 200 > 100 gives b, a, c. Sorting
            // by the created times 1, 2, 3 would give c, b, a instead.
            var presenter = Open(("a", 1, 1700000200), ("b", 2, 1700000300), ("c", 3, 1700000100));

            presenter.Interactor.SortSensorList(SortSensor.LAST_UPDATED);

            Assert.Equal(new[] { "b", "a", "c" }, Names(presenter));
        }

        [Fact]
        public void LastTaggedPutsTheNewestSensorFirst()
        {
            // Created times 300, 200, 100 rank c, a, b. The updated times 3, 2, 1 would rank a, b,
            // c, so the result shows which field decided.
            var presenter = Open(("a", 1700000200, 3), ("b", 1700000100, 2), ("c", 1700000300, 1));

            presenter.Interactor.SortSensorList(SortSensor.LAST_TAGGED);

            Assert.Equal(new[] { "c", "a", "b" }, Names(presenter));
        }

        [Fact]
        public void AnEmptyListKeepsTheRememberedOrder()
        {
            // No sensors are stored, so sorting an empty list must leave the remembered
            // LAST_UPDATED in place rather than switch it to NAME.
            var presenter = Open();
            AppProperties.Instance().SortPreferences = (int)SortSensor.LAST_UPDATED;

            presenter.Interactor.SortSensorList(SortSensor.NAME);

            Assert.Empty(presenter.AllItems);
            Assert.Equal((int)SortSensor.LAST_UPDATED, AppProperties.Instance().SortPreferences);
        }

        [Fact]
        public async Task ASensorOfAnUnknownKindIsListedAndATapSaysItHasNoData()
        {
            // Added straight to the section before Open, which then lists it alongside nothing
            // else, so the list loads what the DAL holds.
            var sensor = new Sensor { Name = "odd", MacAddress = "CC:00:00:00:09:01", DeviceType = (int)DeviceType.Unknown };
            Assert.True(_dal.AddSensorToSection(sensor, _section));
            var presenter = Open();
            Assert.Equal(new[] { "odd" }, Names(presenter));

            ServiceLocator.RegisterService<IDevicePermission>(new DevicePermission());
            // The log collects messages only while it is alive; the using block ends it after the
            // wait.
            using (var log = new MessageLog())
            {
                await presenter.Interactor.ClickOnItem(presenter.AllItems.Single());
                // Polled with Until rather than checked at once, since the message may come after
                // ClickOnItem's task has completed.
                await SceneFixture.Until(() => log.Messages.Any(message => message.Code == (int)Core.Utility.Messages.MessageCodeType.SensorNoData));
            }
        }

        [Fact]
        public async Task AScannedQRCodeOpensTheNewSensorPageForItsMac()
        {
            var navigation = Application.Current.MainPage.Navigation;
            // This interactor takes the section through a lower-case field.
            var page = new ScanQRCodePage(new ScanQRCodeRouter { DataStore = new ScanQRCodeInteractor { section = _section } });
            await navigation.PushAsync(page);
            // The platform gives the page's camera view the head's scanner, as on the phone.
            Platform.CreateRendererWithContext(page, Android.App.Application.Context);
            var camera = page.FindByName<QRCodeView>("QRCodeView");
            Assert.IsType<QRCodeScanner>(Platform.GetRenderer(camera));

            // What the scanner hands on when it decodes a sensor's code.
            camera.Scanned("c44f331a2b3c");

            // The new-sensor page opens modally inside its own NavigationPage, so the wait checks
            // the top of the modal stack for that wrapper and its page.
            await SceneFixture.Until(() => navigation.ModalStack.LastOrDefault() is NavigationPage modal && modal.CurrentPage is NewSensorPage);
            var opened = (NewSensorPage)((NavigationPage)navigation.ModalStack.Last()).CurrentPage;
            // The twelve decoded characters come back upper-cased and split into pairs:
            // "c44f331a2b3c" becomes "C4:4F:33:1A:2B:3C".
            Assert.Equal("C4:4F:33:1A:2B:3C", opened.Presenter.DataStore.MacAddress);
            // Compared by UUID, so the page may hold a different Section instance for the same
            // row.
            Assert.Equal(_section.UUID, opened.Presenter.DataStore.Section.UUID);
        }

        [Fact]
        public async Task ANewSensorSavedFromItsPageIsStoredInTheSectionWithItsNameAndTagger()
        {
            var list = Open();
            // The tagging tutorials were dismissed for good at an earlier tagging.
            AppProperties.Instance().SR3TutorialPreferences = new[] { TutorialPages.TagSR2PageTutorial, TutorialPages.TagSR3PageTutorial }.Cast<int>().ToList();
            // The router's scene view is pushed first so that RouteToNewSensor has a navigation to
            // show its modal page on.
            var router = (ListSensorsRouter)list.Router;
            SceneFixture.Push(router.SceneView);
            router.RouteToNewSensor(new NewSensorInteractor { Section = _section, MacAddress = "CC:00:00:00:03:01" });
            var page = (NewSensorPage)((NavigationPage)Application.Current.MainPage.Navigation.ModalStack.Last()).CurrentPage;

            // The padding spaces are dropped on save: the stored name is "Pier 9".
            page.Presenter.FormFields.Name = " Pier 9 ";
            page.Presenter.FormFields.SelectedProjectUser = "Kim";
            var display = page.Presenter.DisplayFormFields;
            // The trailing space in "12 " keeps the match to the twelve entry, which is stored as
            // 720, that is 12 × 60.
            display.SelectedInterval = display.Intervals.Single(interval => interval.FriendlyName.StartsWith("12 "));
            page.Presenter.BottomButtonCommand.Execute(null);

            var stored = Assert.Single(_section.Sensors, sensor => sensor.MacAddress == "CC:00:00:00:03:01");
            // The tuple checks all three fields at once; CreatedBy takes the chosen project user,
            // "Kim".
            Assert.Equal(("Pier 9", "Kim", 720), (stored.Name, stored.CreatedBy, stored.LogInterval));
        }

        [Fact]
        public async Task FindSensorsOpensTheSensorTaggedInTheUsersCompanyProject()
        {
            // The account's CompanyUUID matches the project's, which puts the stored sensor in the
            // user's company project.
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

            // The scanned device gives its address in lower case while the stored one is upper
            // case, yet the stored sensor is still found and opened.
            await ((ScanBLESensorsPresenter)page.BindingContext).Interactor.ClickOnItem(new DisplayedBLESensor
            {
                Device = new SmartRockDevice { MacAddress = "cc:00:00:00:02:01", ModelNumber = "900130" }
            });

            // The data page is pushed onto the navigation stack, not shown modally, and must be
            // for the stored sensor.
            var opened = Assert.IsType<ViewSensorDataPage>(navigation.NavigationStack.Last());
            Assert.Equal(sensor.UUID, ((ViewSensorDataPresenter)opened.BindingContext).DataStore.Sensor.UUID);
        }

        /// <summary>
        /// Ten hourly readings of 20 °C ending now, and a calibrated Nurse-Saul mix.
        /// </summary>
        Sensor WithData(ListSensorsPresenter presenter, int index)
        {
            var sensor = presenter.AllItems[index].DBEntity;
            // Datum -10, A -16.5 and B 12.1 are the figures the maturity and strength checks are
            // worked from.
            var mix = new ConcreteMix { Name = "C30", MethodType = MethodType.TTF, Datum = -10, A = -16.5, B = 12.1 };
            Assert.True(_dal.Add(mix));
            _dal.Update(sensor, false);
            // Ten readings at 60-minute steps starting 9 × 3600 s ago, so the tenth reading falls
            // at about the present.
            sensor.SetTemperatures(Enumerable.Repeat(20f, 10).ToList());
            sensor.LogInterval = 60;
            sensor.StartTimeAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 9 * 3600;
            sensor.Mix = mix;
            // Each call stores its own mix, so the gradient test ends up with two mixes named C30.
            Assert.True(_dal.CommitTransaction());
            return sensor;
        }

        /// <summary>
        /// Runs the item of the list's menu for all its rows, as a long press and the three dots
        /// open it.
        /// </summary>
        static void PickForAll(ListSensorsPresenter presenter, string key)
        {
            // The list's scene view is pushed so the menu has a page to open over; ClickOnMore
            // gets every row as the selection.
            SceneFixture.Push(((ListSensorsRouter)presenter.Router).SceneView);
            // The entry is matched by its localized text, so the tests do not depend on the
            // display language.
            SceneFixture.PickMenuItem(() => presenter.Interactor.ClickOnMore(new ObservableCollection<DisplayedSensor>(presenter.AllItems)), StringService.GetLocalizedString(key));
        }

        [Fact]
        public async Task AMixPickedFromTheMenuIsStoredOnTheSelectedSensors()
        {
            var presenter = Open(("a", 1, 1), ("b", 2, 2));
            var mix = new ConcreteMix { Name = "C35" };
            Assert.True(_dal.Add(mix));

            PickForAll(presenter, "assign_mix_text");
            await SceneFixture.NextTap();
            // Once NextTap returns, the mix list must be on top of the navigation stack; tapping a
            // mix there assigns it.
            var picker = (ListSCMixesPage)Application.Current.MainPage.Navigation.NavigationStack.Last();
            ((ListSCMixesPresenter)picker.BindingContext).Interactor.ClickOnItem(mix);

            // Each sensor is read back from the DAL by UUID, so the check is on stored values; a
            // sensor with no mix gives null and fails the equality.
            Assert.All(presenter.AllItems, item => Assert.Equal(mix.UUID, _dal.GetSensorByUUID(item.DBEntity.UUID).Mix?.UUID));
        }

        [Fact]
        public async Task AThresholdPickedFromTheMenuIsStoredOnTheSelectedSensors()
        {
            var presenter = Open(("a", 1, 1), ("b", 2, 2));
            var threshold = new ParameterThreshold { Name = "Stripping" };
            Assert.True(_dal.Add(threshold));

            PickForAll(presenter, "assign_threshold_text");
            await SceneFixture.NextTap();
            var picker = (ListThresholdsPage)Application.Current.MainPage.Navigation.NavigationStack.Last();
            ((ListThresholdsPresenter)picker.BindingContext).Interactor.ClickOnItem(threshold);

            // The same stored read-back, here for the threshold.
            Assert.All(presenter.AllItems, item => Assert.Equal(threshold.UUID, _dal.GetSensorByUUID(item.DBEntity.UUID).Threshold?.UUID));
        }

        [Fact]
        public async Task DeletingTheSelectedSensorsMarksThemDeletedAfterTheConfirm()
        {
            var presenter = Open(("a", 1, 1), ("b", 2, 2));
            // The entities are captured before deleting, as the list's rows are not used again
            // afterwards.
            var sensors = presenter.AllItems.Select(item => item.DBEntity).ToList();

            PickForAll(presenter, "all_delete");
            // Nothing is checked until the confirm dialog has been answered.
            await SceneFixture.ConfirmAsync();

            // Deleted sensors can still be read by UUID; they carry the IsDeleted flag.
            await SceneFixture.Until(() => sensors.All(sensor => _dal.GetSensorByUUID(sensor.UUID).IsDeleted));
        }

        [Fact]
        public async Task SensorDataShowsStrengthAndMaturityOnceThePouringTimeIsSet()
        {
            var sensor = WithData(Open(("a", 1, 1)), 0);
            var interactor = new ViewSensorDataInteractor { Sensor = sensor, OpenFor = OpenType.View };
            var presenter = (ViewSensorDataPresenter)new ViewSensorDataPage(new ViewSensorDataRouter { DataStore = interactor }).BindingContext;
            // The data is loaded before the pouring time is set.
            interactor.LoadData();

            // The pour is set at the sensor's own start time, the first reading.
            interactor.SetSelectedPouringTime(sensor.LocalStartTime);

            // 30 °C over the datum for the 8 hours after the first reading past the pour (the
            // interval the pour falls on counts from the next reading): 240 °C·h, and a strength
            // of -16.5 + 12.1 log10(240) MPa.
            await SceneFixture.Until(() => presenter.Detail.Strength?.Length > 1);
            // 8 hours × 30 °C gives 240; log10(240) ≈ 2.3802, × 12.1 ≈ 28.80, minus 16.5 ≈ 12.30.
            Assert.StartsWith("240", presenter.Detail.Maturity);
            Assert.StartsWith("12.3", presenter.Detail.Strength);
            // The pouring time chosen on the page is also stored in the DAL.
            Assert.Equal(sensor.PouringTimeAt, _dal.GetSensorByUUID(sensor.UUID).PouringTimeAt);
        }

        [Fact]
        public async Task TheSensorReportWritesAPdfAndACsvOfItsData()
        {
            // The sensor's name "Pier7" names the report files, which the search below matches
            // with "Pier7.*".
            var sensor = WithData(Open(("Pier7", 1, 1)), 0);
            _dal.Update(sensor, false);
            // Pouring at the start time gives the same 240 °C·h as the data page test.
            sensor.PouringTimeAt = sensor.StartTimeAt;
            Assert.True(_dal.CommitTransaction());
            ServiceLocator.RegisterService<IDevicePermission>(new DevicePermission());

            await SendReportTaskManager.SendSensorReportAsync(sensor);

            // The search covers every folder under the test data folder.
            var files = Directory.GetFiles(TestSetup.DataFolder, "Pier7.*", SearchOption.AllDirectories);
            var csv = File.ReadAllLines(Assert.Single(files, f => f.EndsWith(".csv")));
            Assert.Contains("Project name,Harbour", csv);
            Assert.Contains("Mix name,C30", csv);
            Assert.Contains("Maturity (°C·h),240", csv);
            // Sample 10 is the last reading: 20.00 °C, 240 °C·h, 12.3 and after pouring.
            var lastRow = csv.Last(line => line.StartsWith("10,"));
            Assert.EndsWith(",20.00,240,12.3,After pouring", lastRow);
            // The data row has as many columns as the header row.
            Assert.Equal(lastRow.Split(',').Length, csv.Single(line => line.StartsWith("Sample no.,")).Split(',').Length);
            // The using declaration keeps the PDF open until the method ends.
            using var pdf = UglyToad.PdfPig.PdfDocument.Open(Assert.Single(files, f => f.EndsWith(".pdf")));
            var text = string.Join(" ", pdf.GetPages().Select(page => page.Text));
            Assert.Contains("Harbour", text);
            Assert.Contains("C30", text);
        }

        [Fact]
        public async Task ANewGradientOfTheSelectedSensorsIsStoredAndItsGraphOpens()
        {
            var presenter = Open(("a", 1, 1), ("b", 2, 2));
            var sensors = presenter.AllItems.Select(item => item.DBEntity).ToList();
            // The gradient form is filled with both sensors before its page is built.
            var form = new GradientFormFields { GradientSensors = new ObservableCollection<Sensor>(sensors) };
            var page = SceneFixture.Push(new NewGradientPage(new NewGradientRouter { DataStore = new NewGradientInteractor { GradientFormFields = form, NavigatedFrom = "Sensors" } }));
            var gradientForm = (NewGradientPresenter)page.BindingContext;

            gradientForm.FormFields.Name = "Core to surface";
            await SceneFixture.NextTap();
            gradientForm.BottomButtonCommand.Execute(null);

            // The stored gradient is found by name among the active ones; sensor UUIDs are sorted
            // on both sides so their order does not matter.
            var stored = Assert.Single(_dal.GetActiveGradientsResult().ToList(), g => g.Name == "Core to surface");
            Assert.Equal(sensors.Select(s => s.UUID).OrderBy(u => u), stored.GradientSensors.Select(s => s.UUID).OrderBy(u => u));
            // After saving, the graph page is on top of the navigation stack.
            Assert.IsType<DisplayGradientGraphPage>(Application.Current.MainPage.Navigation.NavigationStack.Last());
        }

        [Fact]
        public async Task TheGradientGraphDrawsEachSensorAndItsMenuDeletesTheGradient()
        {
            var presenter = Open(("a", 1, 1), ("b", 2, 2));
            // Both sensors get readings, each with its own mix.
            var sensors = new[] { WithData(presenter, 0), WithData(presenter, 1) }.ToList();
            var gradient = new Gradient { Name = "Core to surface" };
            sensors.ForEach(gradient.GradientSensors.Add);
            Assert.True(_dal.Add(gradient));
            // The interactor gets the gradient and its sensors directly, not through the list.
            var interactor = new DisplayGradientGraphInteractor { Gradient = gradient, SensorList = sensors };
            var page = SceneFixture.Push(new DisplayGradientGraphPage(new DisplayGradientGraphRouter { DataStore = interactor }));
            var graph = (DisplayGradientGraphPresenter)page.BindingContext;

            // One series per sensor, so two are awaited.
            await SceneFixture.Until(() => graph.GraphItems.ListGradientSeries.Count == 2);

            // The right action opens the graph's menu; its delete entry is picked, then confirmed.
            SceneFixture.PickMenuItem(() => graph.RightActionCommand.Execute(null), StringService.GetLocalizedString("all_delete"));
            await SceneFixture.ConfirmAsync();

            // Once deleted, the gradient is no longer among the active ones.
            await SceneFixture.Until(() => _dal.GetActiveGradientsResult().All(g => g.UUID != gradient.UUID));
        }
    }
}

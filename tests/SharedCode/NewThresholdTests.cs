/*
 * Drives the threshold form through its presenter and also tests the mix form beside it. Open
 * pushes the page modally, raises Appearing and keeps the presenter. Save waits out the button's
 * tap filter and then runs the save. A MessageLog collects the messages sent to the user, so
 * AssertRefused can require exactly one message with the expected code and text and no created
 * threshold. The imperial tests check that limits are stored in Celsius. The mix tests subscribe
 * the app's messaging and unsubscribe it in finally, so that no later test sees its alerts.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.Scene.NewThreshold;
using Core.UI.Scene.ListSRMixes;
using SharedCode.UI.Scene.ListSRMixes;
using Core.Utility;
using SharedCode.UI.Scene.NewThreshold;
using Xamarin.Forms;
using Xunit;

namespace Tests.SharedCode
{
    /// <summary>
    /// The threshold form: when it may be saved, the limits a save checks (with the message each
    /// broken limit shows) and how the chosen limits exclude each other; and the mix form beside
    /// it (route "NewMaturityCalibration").
    /// </summary>
    public class NewThresholdTests : IClassFixture<SceneFixture>, IDisposable
    {
        // The save button ignores a tap within a second of the last tap (MultipleTapReceiver), of
        // this class or of the tests before it.
        static DateTime _lastSave = DateTime.UtcNow;
        /// <summary>
        /// The log listens from construction until Dispose, which xUnit calls after each test, so
        /// it holds only this test's messages.
        /// </summary>
        readonly MessageLog _log = new MessageLog();
        /// <summary>
        /// Set by each Open; CanSave and Save act on the form opened last.
        /// </summary>
        NewThresholdPresenter _presenter;

        public NewThresholdTests()
        {
            SceneFixture.Start();
        }

        public void Dispose()
        {
            _log.Dispose();
        }

        /// <summary>
        /// Opens the form as the thresholds page does (modal, in its own navigation page) and
        /// shows it; a new threshold gets a name.
        /// </summary>
        ThresholdFormFields Open(ParameterThreshold threshold = null)
        {
            // A null threshold opens a new form; a stored one opens it for editing.
            var page = new NewThresholdPage(new NewThresholdRouter { DataStore = new NewThresholdInteractor { Threshold = threshold } });
            // The push is not awaited. The form is used through its presenter, not through the
            // screen.
            Application.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(page));
            page.SendAppearing();
            _presenter = (NewThresholdPresenter)page.BindingContext;
            if (threshold == null)
            {
                // Only a new form gets a name, so a new form starts savable. An edited form keeps
                // its stored name.
                _presenter.ThresholdFormFields.Name = "Cold weather";
            }
            return _presenter.ThresholdFormFields;
        }

        bool CanSave => _presenter.BottomButtonCommand.CanExecute(null);

        async Task<NewThresholdDataStore> Save()
        {
            // The remainder of 1100 ms since the last save: a save 300 ms ago means an 800 ms
            // wait. It is 100 ms more than the filter's second, and there is no wait if more time
            // has already passed.
            var wait = _lastSave.AddMilliseconds(1100) - DateTime.UtcNow;
            if (wait > TimeSpan.Zero)
            {
                await Task.Delay(wait);
            }
            // The button must be enabled here, so any refusal comes from the save's own checks.
            Assert.True(CanSave);
            _presenter.BottomButtonCommand.Execute(null);
            _lastSave = DateTime.UtcNow;
            // CreatedThreshold on the data store stays null unless the save stored a threshold.
            return (NewThresholdDataStore)_presenter.Interactor;
        }

        async Task AssertRefused(int code, string text)
        {
            var store = await Save();
            // Exactly one message must be sent; a refusal plus any other message fails the test.
            var message = Assert.Single(_log.Messages);
            Assert.Equal(code, message.Code);
            Assert.Equal(text, message.Text);
            Assert.Null(store.CreatedThreshold);
        }

        ThresholdFormFields OpenTemperature(string minimum, string maximum)
        {
            var form = Open();
            form.IsTemperatureThresholdSelected = true;
            form.MinimumTemperature = minimum;
            form.MaximumTemperature = maximum;
            return form;
        }

        [Fact]
        public void ANameIsNeededToSave()
        {
            var form = Open();
            Assert.True(CanSave);

            form.Name = "  ";

            Assert.False(CanSave);
        }

        [Fact]
        public async Task AtLeastOneLimitMustBeChosen()
        {
            Open();

            await AssertRefused(15, "Please set at least one limit.");
        }

        [Fact]
        public async Task TheMinimumTemperatureMustBeAboveMinus40()
        {
            // -40 itself is refused, since the minimum must lie above it.
            OpenTemperature("-40", "30");

            await AssertRefused(18, "The minimum temperature must be above -40 °C.");
        }

        [Fact]
        public async Task TheMaximumTemperatureIsAtMost80()
        {
            OpenTemperature("5", "81");

            await AssertRefused(19, "The maximum temperature must be at most 80 °C.");
        }

        [Fact]
        public async Task TheMinimumTemperatureMustBeBelowTheMaximum()
        {
            // Equal limits are refused, since the maximum must be strictly greater.
            OpenTemperature("30", "30");

            await AssertRefused(20, "The maximum temperature must be greater than the minimum temperature.");
        }

        [Fact]
        public async Task TheGradientIsAtMost80()
        {
            var form = Open();
            _presenter.GradientCheckChanged.Execute(null);
            // The gradient check is turned on through its command before the value is typed.
            form.GradientThreshold = "81";

            await AssertRefused(43, "The gradient threshold must be at most 80 °C.");
        }

        [Fact]
        public async Task TheStrengthIsAtMost100Mpa()
        {
            var form = Open();
            _presenter.StrengthCheckChanged.Execute(null);
            // 100.6 exceeds 100 even though the target of 75 is within range.
            form.SpecifiedStrength = "100.6";
            form.TargetStrength = "75";

            await AssertRefused(22, "The strength limit must be between 0 and 100 MPa.");
        }

        [Fact]
        public async Task TheTargetStrengthIsAtMostTheSpecifiedStrength()
        {
            var form = Open();
            _presenter.StrengthCheckChanged.Execute(null);
            form.SpecifiedStrength = "40";
            form.TargetStrength = "50";

            // This refusal shares code 43 with the gradient limit; only the text tells them apart.
            await AssertRefused(43, "The maximum strength must be greater than the minimum strength.");
        }

        [Fact]
        public async Task AnImperialGradientIsStoredAsACelsiusDifferenceAndReadBackUnchanged()
        {
            AppSettingValues.SetUnit(UnitType.Imperial);
            var form = Open();
            _presenter.GradientCheckChanged.Execute(null);
            form.GradientThreshold = "36";

            var store = await Save();

            Assert.Empty(_log.Messages);
            var stored = DALServiceManager.UISingleton().GetThresholdByUUID(store.CreatedThreshold.UUID);
            Assert.Equal(20, stored.TempLimitUpper.Value, 6);
            Assert.Equal("36.00", Open(stored).GradientThreshold);
            Assert.False(CanSave);
        }

        [Fact]
        public async Task ImperialLimitsAreStoredInCelsius()
        {
            AppSettingValues.SetUnit(UnitType.Imperial);
            // (41 - 32) / 1.8 = 5 °C and (176 - 32) / 1.8 = 80 °C, the highest maximum allowed.
            var form = OpenTemperature("41", "176");

            var store = await Save();

            Assert.Empty(_log.Messages);
            var stored = DALServiceManager.UISingleton().GetThresholdByUUID(store.CreatedThreshold.UUID);
            Assert.Equal(5, stored.TempLimitLower.Value, 6);
            Assert.Equal(80, stored.TempLimitUpper.Value, 6);
            Assert.True(stored.IsTemperatureSelected);
            // Strength was not chosen, so no strength limit is stored.
            Assert.Null(stored.StrengthLimit);
        }

        [Fact]
        public void AGradientLimitExcludesTheOthers()
        {
            var form = Open();
            _presenter.TemperatureCheckChanged.Execute(null);
            _presenter.StrengthCheckChanged.Execute(null);

            // Turning the gradient on clears both temperature and strength.
            _presenter.GradientCheckChanged.Execute(null);
            Assert.False(form.IsTemperatureThresholdSelected || form.IsStrengthThresholdSelected);

            // Turning temperature back on clears the gradient again.
            _presenter.TemperatureCheckChanged.Execute(null);
            Assert.False(form.IsGradientThresholdSelected);
            Assert.True(form.IsTemperatureThresholdSelected);
        }

        [Fact]
        public void AnEditedThresholdNeedsAChange()
        {
            var stored = new ParameterThreshold { Name = "Cold weather", TempLimitLower = 5, TempLimitUpper = 35, IsTemperatureSelected = true };
            Assert.True(DALServiceManager.UISingleton().Add(stored));
            var form = Open(stored);
            // The stored upper limit of 35 fills the maximum field as "35".
            Assert.Equal("35", form.MaximumTemperature);
            Assert.False(CanSave);

            form.MaximumTemperature = "30";

            Assert.True(CanSave);
        }

        [Fact]
        public void ADemoThresholdIsOnlyForViewing()
        {
            var demo = new ParameterThreshold { Name = "Demo limits", TempLimitLower = 5, TempLimitUpper = 35, IsTemperatureSelected = true, IsDemo = true };
            Assert.True(DALServiceManager.UISingleton().Add(demo));
            ThresholdFormFields form = null;

            // DialogsDuring collects and closes the dialogs shown while the form opens.
            var shown = SceneFixture.DialogsDuring(() => form = Open(demo));
            // For a demo, both the strength toggle and the renaming are expected to leave the form
            // unsaveable.
            _presenter.StrengthCheckChanged.Execute(null);
            form.Name = "Renamed";

            Assert.Contains("The project \"Demo limits\" is shared with you for viewing only.", shown);
            Assert.False(form.IsEditable);
            Assert.False(form.IsStrengthThresholdSelected);
            Assert.False(CanSave);
        }

        [Fact]
        public async Task MixFormWarnsOfAnEmptyDatumAndAsksBeforeLeavingWithChanges()
        {
            ListenAsTheAppDoes();
            try
            {
                var form = new Core.UI.ViewModels.NewMixViewModel(null, new ContentPage());
                form.SelectMethodType = MethodType.TTF;
                Task save = null;
                // Only dialogs opened by the time SaveAsync returns its task are collected; the
                // rest of the save is then awaited.
                var warned = SceneFixture.DialogsDuring(() => save = form.SaveAsync());
                await save;
                Assert.Contains(StringService.GetLocalizedString("new_mix_warning_message_datum_empety"), warned);

                form.Entity.Name = "C30";
                // The dialogs already open are listed first, so Except isolates the one confirm
                // that Back opens.
                var asked = Acr.UserDialogs.UserDialogs.Open.ToList();
                form.BackButtonPressed(null);
                var confirm = Assert.Single(Acr.UserDialogs.UserDialogs.Open.Except(asked));
                confirm.Close();
                Assert.Equal("confirm", confirm.Kind);
                Assert.Equal(StringService.GetLocalizedString("all_msg_unsaved"), confirm.Message);
            }
            finally
            {
                Core.UI.MessagingManager.Instance().UnsubscribeSendMessageEvent();
            }
        }

        /// <summary>
        /// What the head registers and App.OnStart subscribes, for the mix form's Back.
        /// </summary>
        static void ListenAsTheAppDoes()
        {
            // Back on the mix form needs a keyboard helper and the app's messaging subscription.
            ServiceLocator.RegisterService<Core.Utility.Services.IKeyboardHelper>(new global::SharedCode.Utility.Services.KeyboardHelper());
            Core.UI.MessagingManager.Instance().SubscribeSendMessageEvent();
        }

        [Fact]
        public void AStoredMixLeftUntouchedAsksNothingAndKeepsItsFit()
        {
            ListenAsTheAppDoes();
            SceneFixture.Navigation();
            try
            {
                // A stored mix with fitted coefficients and two calibration points.
                var mix = new ConcreteMix { UUID = Guid.NewGuid().ToString(), Name = "C30 synced", MethodType = MethodType.TTF, Datum = -10, A = -68.9846, B = 10.1234, CalibrationsString = "[[12.3456, 5.6789], [100.111, 20.2222]]" };
                var form = new Core.UI.Views.NewMixPage(mix).ViewModel;

                // Leaving an untouched mix opens no dialog, and its A and B are kept as stored.
                Assert.Empty(SceneFixture.DialogsDuring(() => form.BackButtonPressed(null)));
                Assert.Equal((-68.9846, 10.1234), (form.Entity.A, form.Entity.B));

                // Editing a point's maturity refits the curve, so A changes and Back then asks to
                // confirm.
                form.AllItems[0].MaturityText = "20";
                Assert.NotEqual(-68.9846, form.Entity.A);
                var asked = Acr.UserDialogs.UserDialogs.Open.ToList();
                form.BackButtonPressed(null);
                var confirm = Assert.Single(Acr.UserDialogs.UserDialogs.Open.Except(asked));
                // The confirm is answered with cancel, so it is closed before the test ends.
                confirm.Answer(StringService.GetLocalizedString("all_cancel_uppercase"));
                Assert.Equal(StringService.GetLocalizedString("all_msg_unsaved"), confirm.Message);
            }
            finally
            {
                Core.UI.MessagingManager.Instance().UnsubscribeSendMessageEvent();
            }
        }

        [Fact]
        public void AnImperialMixWithoutPointsKeepsItsCoefficientsWhenARowIsAdded()
        {
            AppSettingValues.SetUnit(UnitType.Imperial);
            // "None" gives the mix no calibration points, so it has only the A and B typed in.
            var mix = new ConcreteMix { UUID = Guid.NewGuid().ToString(), Name = "C30 typed", MethodType = MethodType.TTF, Datum = -10, A = -16.5, B = 12.1, CalibrationsString = "None" };
            var form = new Core.UI.Views.NewMixPage(mix).ViewModel;
            var shown = (form.A, form.B);

            // Adding an empty row must leave the shown coefficients as they were.
            form.AddMixCalibration.Execute(null);

            Assert.Equal(shown, (form.A, form.B));
        }

        [Fact]
        public async Task ANewMixFromTheMixListIsStoredWithItsCalibration()
        {
            var navigation = SceneFixture.Navigation();
            var mixes = new ListSRMixesInteractor();
            new ListSRMixesPage(new ListSRMixesRouter { DataStore = mixes });
            // Runs the list's Add and then its "create own" menu item, which routes to the mix
            // form.
            SceneFixture.PickMenuItem(mixes.Add, StringService.GetLocalizedString("mixes_create_own"));
            await SceneFixture.Until(() => navigation.CurrentKey == "NewMaturityCalibration");
            // The page is built on the mix that the route carries; if there is none, a new mix is
            // used.
            var form = new Core.UI.Views.NewMixPage((ConcreteMix)navigation.CurrentObject?.FirstOrDefault()).ViewModel;
            form.Name = "C30 winter";
            form.SelectMethodType = MethodType.TTF;
            form.Datum = "-10";
            form.A = "-16.5";
            form.B = "12.1";

            form.BottomButtonCommand.Execute(null);

            // Exactly one active mix may carry the name after the save.
            var mix = Assert.Single(DALServiceManager.UISingleton().GetActiveMixes(), m => m.Name == "C30 winter");
            Assert.Equal((-10.0, -16.5, 12.1), (mix.Datum, mix.A, mix.B));
            Assert.Equal(MethodType.TTF, mix.MethodType);
        }
    }
}

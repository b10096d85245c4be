/*
 * Drives the gradient form by merging three sources into one form and handing it to the presenter.
 * LoadGradient combines the opener's form fields, the edited gradient and a static draft, and
 * every later check or save reads the presenter's copy through Form. WatchFormUpdate hooks the
 * form's property changes so each edit re-runs ValidateFields and enables or disables the save
 * button. Picking sensors parks the form in the static draft, because that flow returns only
 * sensors; LoadGradient restores the name and threshold from it when the form comes back. Save
 * writes under the shared database lock, broadcasts a data update and opens the gradient graph.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.Scene.ListProjects;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Services;
using SharedCode.UI.Models;
using SharedCode.UI.Scene.DisplayGradientGraph;
using SharedCode.UI.Scene.ListSensors;
using SharedCode.UI.Scene.ListThresholds;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.NewGradient
{
    /// <summary>
    /// Business logic and data store of the gradient form: name, gradient threshold and the
    /// sensors compared; saves a new gradient or the edited one and shows its graph.
    /// </summary>
    public class NewGradientInteractor : ObservableObject, NewGradientBusinessLogic, NewGradientDataStore
    {
        /// <summary>
        /// The form left behind while the sensors are picked. The sensor list sends back only the
        /// sensors, so the name and threshold are taken from here when the form comes back.
        /// </summary>
        private static GradientFormFields _draftForm;

        /// <summary>
        /// Database service taken from DALServiceManager.UISingleton; Save uses it only while
        /// holding ThreadResourceManager.DBLocker.
        /// </summary>
        private readonly DALServiceManager _dbwork = DALServiceManager.UISingleton();
        /// <summary>
        /// Snapshot of the stored gradient taken by LoadGradient. IsChanged compares the live form
        /// against it, with the sensors reduced to the key from SensorKey.
        /// </summary>
        private string _loadedName;
        private string _loadedThresholdUUID;
        private string _loadedSensors;

        public NewGradientInteractor()
        {
        }

        #region DataStore
        public NewGradientDisplayLogic Presenter { get; set; }
        public NewGradientRoutingLogic Router { get; set; }
        public ObservableCollection<DisplayedSensor> Sensors { get; set; } = new ObservableCollection<DisplayedSensor>();
        public ObservableCollection<Sensor> SensorList { get; set; } = new ObservableCollection<Sensor>();
        public string NavigatedFrom { get; set; }
        /// <summary>
        /// Fields handed in by the opener. LoadGradient fills their gaps and then replaces this
        /// property with the merged form.
        /// </summary>
        public GradientFormFields GradientFormFields { get; set; }
        public Gradient Gradient { get; set; }
        /// <summary>
        /// Starts as Create. LoadGradient switches it to Edit whenever Gradient is set, and Edit
        /// makes ValidateFields require a real change.
        /// </summary>
        public OpenType OpenFor { get; set; } = OpenType.Create;
        #endregion

        /// <summary>
        /// Opened on top of the sensor list, the form already has its sensors.
        /// </summary>
        public bool IsFromSensorPage => NavigatedFrom == "Sensors";

        /// <summary>
        /// Every check and save reads the form held by the presenter, not the GradientFormFields
        /// property. This yields null while no presenter is set, so those methods then return false
        /// or do nothing.
        /// </summary>
        private GradientFormFields Form => Presenter?.FormFields;

        /// <summary>
        /// Fills the form from the passed form fields, the edited gradient and the draft kept over
        /// the sensor selection, in that order.
        /// </summary>
        public void LoadGradient()
        {
            // Passed fields are reused, so values the opener set win over the stored gradient.
            // Each source below only fills fields that are still empty.
            var form = GradientFormFields ?? new GradientFormFields();

            if (Gradient != null)
            {
                // A set Gradient always means editing, whatever OpenFor was given.
                OpenFor = OpenType.Edit;
                if (string.IsNullOrEmpty(form.Name))
                {
                    form.Name = Gradient.Name;
                }
                if (form.Threshold == null)
                {
                    form.Threshold = Gradient.GradientThreshold;
                }
                // The gradient's sensors, minus deleted ones, are used only when the form has
                // none, so a fresh selection from the sensor list is kept.
                if (form.GradientSensors == null || form.GradientSensors.Count == 0)
                {
                    form.GradientSensors = new ObservableCollection<Sensor>(Gradient.GradientSensors.Where(s => !s.IsDeleted));
                }
            }

            // Skipped when the draft is the form itself. The draft gives back only the name and
            // threshold; the sensors arrive with the form from the selection flow.
            if (_draftForm != null && !ReferenceEquals(_draftForm, form))
            {
                if (string.IsNullOrEmpty(form.Name))
                {
                    form.Name = _draftForm.Name;
                }
                if (form.Threshold == null)
                {
                    form.Threshold = _draftForm.Threshold;
                }
            }
            // Cleared in every case, so a stale draft cannot fill a later, unrelated form.
            _draftForm = null;

            // Refreshes the form's sensor summary text now that its sensor list is final.
            form.UpdateSelectedSensorsString();
            GradientFormFields = form;
            // SensorList points at the same collection object the form holds at this moment.
            SensorList = form.GradientSensors;

            // What the stored gradient holds, to tell an edit from an unchanged form.
            _loadedName = Gradient?.Name;
            _loadedThresholdUUID = Gradient?.GradientThreshold?.UUID;
            // A new gradient gets an empty key, the same as SensorKey gives for an empty sensor
            // list.
            _loadedSensors = Gradient == null ? string.Empty : SensorKey(Gradient.GradientSensors.Where(s => !s.IsDeleted));

            Presenter?.DisplayGradientInForm(form);
        }

        private static string SensorKey(System.Collections.Generic.IEnumerable<Sensor> sensors)
        {
            // The key ignores order because the UUIDs are sorted before joining: sensors B,A and
            // A,B both give "A,B", so reordering alone never counts as a change. Duplicates are
            // kept.
            return string.Join(",", sensors.Select(s => s.UUID).OrderBy(u => u));
        }

        private bool IsChanged()
        {
            var form = Form;
            if (form == null)
            {
                return false;
            }
            // A change is any differing name, threshold UUID (null when no threshold is set) or
            // sensor set. The name is compared untrimmed, so an added trailing space counts as a
            // change.
            return form.Name != _loadedName
                || form.Threshold?.UUID != _loadedThresholdUUID
                || SensorKey(form.GradientSensors) != _loadedSensors;
        }

        /// <summary>
        /// A gradient needs a name and at least one sensor, and the user must be allowed to edit.
        /// </summary>
        private bool ValidateFields()
        {
            var form = Form;
            // In Edit mode the form must also differ from the loaded gradient. In Create mode any
            // named form with sensors passes.
            return Account.Current.EditGranted
                && form != null
                && !string.IsNullOrWhiteSpace(form.Name)
                && form.GradientSensors != null
                && form.GradientSensors.Count > 0
                && (OpenFor != OpenType.Edit || IsChanged());
        }

        /// <summary>
        /// Runs on every property change of the form and sets the bottom button from the current
        /// validity.
        /// </summary>
        private void CheckAbleToSave(object sender, PropertyChangedEventArgs e)
        {
            Presenter?.SetButtomButtonEnable(ValidateFields());
        }

        public void Save()
        {
            // Checked before any validation, so a rejected repeated tap shows no message.
            if (MultipleTapReceiver.IsMultipleTap)
            {
                return;
            }

            var form = Form;
            if (form == null)
            {
                return;
            }

            // Save checks the name and sensors again itself and reports which one is missing,
            // instead of relying on the button state.
            if (string.IsNullOrWhiteSpace(form.Name))
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("new_gradient_warn_empty_name"));
                return;
            }
            if (form.GradientSensors == null || form.GradientSensors.Count == 0)
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("new_gradient_warn_no_sensors"));
                return;
            }

            var success = false;
            var gradient = Gradient;
            // Holding DBLocker keeps other database users out between the two Update calls of an
            // edit.
            lock (ThreadResourceManager.DBLocker)
            {
                if (OpenFor == OpenType.Edit && gradient != null)
                {
                    // The first update opens the write; the values are set inside it and the
                    // second update commits them.
                    if (_dbwork.Update(gradient, false))
                    {
                        FillGradient(gradient, form);
                        success = _dbwork.Update(gradient);
                    }
                }
                else
                {
                    // Without an edited gradient (Create, or Edit with no Gradient), a new
                    // gradient is built and added.
                    gradient = new Gradient();
                    FillGradient(gradient, form);
                    success = _dbwork.Add(gradient);
                }
            }

            // On failure Gradient keeps its old value, so a retry edits or adds exactly as before.
            if (!success)
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("all_save_fail"));
                return;
            }

            // From here this interactor refers to the saved gradient. The i_update_data message
            // lets listeners reload.
            Gradient = gradient;
            MessagingCenter.Send<object, object>(this, "i_update_data", null);
            Presenter?.DisplaySuccess(StringService.GetLocalizedString("new_gradient_save_success"));

            // The graph opens with the saved gradient's non-deleted sensors and its threshold, and
            // without a save button because the gradient is already stored.
            var graphDataStore = new DisplayGradientGraphInteractor
            {
                Gradient = gradient,
                SensorList = gradient.GradientSensors.Where(s => !s.IsDeleted).ToList(),
                Threshold = gradient.GradientThreshold,
                DisplaySaveButton = false
            };
            Router?.RouteToGradientGraphPage(graphDataStore);
        }

        private static void FillGradient(Gradient gradient, GradientFormFields form)
        {
            // The name is trimmed, so " Slab A " is stored as "Slab A". The threshold may be null,
            // the gradient is marked not deleted, and its sensor list is rebuilt from the form's
            // non-null sensors in form order.
            gradient.Name = form.Name.Trim();
            gradient.GradientThreshold = form.Threshold;
            gradient.IsDeleted = false;
            gradient.GradientSensors.Clear();
            foreach (var sensor in form.GradientSensors.Where(s => s != null))
            {
                gradient.GradientSensors.Add(sensor);
            }
        }

        /// <summary>
        /// Leaves the form; unsaved changes are confirmed first.
        /// </summary>
        public async Task CancelAsync()
        {
            // With edit rights, an edit counts as changed when IsChanged says so, and a new form
            // counts as changed once it has a non-blank name or any sensor. Without edit rights
            // the form always leaves without asking.
            var hasChanges = Account.Current.EditGranted && (OpenFor == OpenType.Edit ? IsChanged() : !string.IsNullOrWhiteSpace(Form?.Name) || (Form?.GradientSensors?.Count ?? 0) > 0);
            if (hasChanges && Presenter != null)
            {
                var leave = await Presenter.DisplayConfirmationAsync(null, StringService.GetLocalizedString("all_msg_unsaved"));
                if (!leave)
                {
                    return;
                }
            }

            // The draft is dropped so the next form does not inherit this form's name or
            // threshold.
            _draftForm = null;
            Router?.RouteBack();
        }

        /// <summary>
        /// Picks the sensors through the projects, sections and sensors lists; the form is kept
        /// as a draft until it comes back.
        /// </summary>
        public void RouteToSensorSelection()
        {
            // A form opened from the sensor list goes straight back to that list, without walking
            // the projects and without keeping a draft.
            if (IsFromSensorPage)
            {
                Router?.RouteToSensorListPage();
                return;
            }

            // Parked in the static field because the selection flow returns only the sensors;
            // LoadGradient reads the draft back and clears it.
            _draftForm = Form;
            // NavigatedFrom tells the project list which gradient page it serves, and the current
            // Gradient goes along with it.
            var nextDataStore = new ListProjectsInteractor
            {
                OpenFor = OpenType.Selection,
                NavigatedFrom = OpenFor == OpenType.Edit ? "EditGradientPage" : "NewGradientPage",
                Gradient = Gradient
            };
            Router?.RouteToProjectsForSelection(nextDataStore);
        }

        /// <summary>
        /// Picks the gradient threshold from the threshold list; the pick comes back through the
        /// list's SelectedThreshold.
        /// </summary>
        public void SetThreshold()
        {
            var nextDataStore = new ListThresholdsInteractor
            {
                OpenFor = OpenType.Selection,
                NavigatedFrom = OpenFor == OpenType.Edit ? "EditGradientPage" : "NewGradientPage",
                SelectedThreshold = Form?.Threshold
            };

            // Declared null first so the lambda can refer to itself. It ignores other properties
            // and unsubscribes on the first SelectedThreshold change, so one pick sets the
            // threshold once.
            PropertyChangedEventHandler handler = null;
            handler = (sender, e) =>
            {
                if (e.PropertyName != nameof(ListThresholdsInteractor.SelectedThreshold))
                {
                    return;
                }
                nextDataStore.PropertyChanged -= handler;
                if (Form != null)
                {
                    Form.Threshold = nextDataStore.SelectedThreshold;
                }
            };
            nextDataStore.PropertyChanged += handler;

            Router?.RouteToThresholdList(nextDataStore);
        }

        #region IDetailInteractor
        public void WatchFormUpdate()
        {
            if (Form != null)
            {
                // Removing before adding keeps exactly one subscription across repeated calls.
                Form.PropertyChanged -= CheckAbleToSave;
                Form.PropertyChanged += CheckAbleToSave;
            }
            // The button is set right away because no property change has fired yet.
            Presenter?.SetButtomButtonEnable(ValidateFields());
        }

        public void UnWatchFormUpdate()
        {
            if (Form != null)
            {
                Form.PropertyChanged -= CheckAbleToSave;
            }
        }

        public void ChangeOptionalSettingsVisible()
        {
        }

        public void UpdateTitle()
        {
            // When editing, the title is the gradient's stored name, not the name being typed;
            // otherwise it is the localized new title. An empty title leaves the current title in
            // place.
            var title = OpenFor == OpenType.Edit && Gradient != null
                ? Gradient.Name
                : StringService.GetLocalizedString("new_gradient_title_new");
            if (!string.IsNullOrEmpty(title))
            {
                Presenter?.DisplayTitle(title, false);
            }
        }

        public void UpdateSubtitle()
        {
            // The subtitle shows the account's company name and is left unchanged when that name
            // is empty.
            var company = Account.Current.CompanyName;
            if (!string.IsNullOrEmpty(company))
            {
                Presenter?.DisplaySubtitle(company, false);
            }
        }

        public void UpdateBottomButton()
        {
            Presenter?.DisplayButtonText(StringService.GetLocalizedString("save_text"));
            Presenter?.SetButtomButtonEnable(ValidateFields());
        }
        #endregion
    }
}

/*
 * Runs the project form for a new or an existing project. LoadProject builds the form once, from
 * the edited project or blank, and on later calls only copies in the stored address and position.
 * While the form is watched, its property changes keep the save button current. Latitude and
 * Longitude live on this store rather than the form; SetLatLong and the geocode lookup set them,
 * and Save copies them into the project. Address suggestions and positions come from the maps web
 * service. Save writes under the database lock, then notifies other pages and routes on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using Core.Authentication.Model;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.UI.Scene.ListSections;
using Core.Utility;
using Core.Utility.DialogUtil;
using Newtonsoft.Json.Linq;
using SharedCode.UI.Scene.EditProfile;
using SharedCode.UI.Scene.ProjectLocation;
using Xamarin.Forms;

namespace Core.UI.Scene.NewProject
{
    /// <summary>
    /// Interactor of the project form: create or edit a project (name, address, position), find
    /// addresses through the maps service, and pick the position on a map.
    /// </summary>
    public class NewProjectInteractor : NewProjectBusinessLogic, NewProjectDataStore
    {
        #region variables
        private readonly DALServiceManager _dbwork = DALServiceManager.UISingleton();
        /// <summary>
        /// Session token that groups the autocomplete requests of one form.
        /// </summary>
        private readonly string _mapsSessionID = Guid.NewGuid().ToString();
        /// <summary>
        /// Keeps Form_PropertyChanged from being attached twice, or detached when it was never
        /// attached.
        /// </summary>
        private bool _isFormWatched;
        #endregion

        #region VIP
        public NewProjectDisplayLogic Presenter { get; set; }
        public NewProjectRoutingLogic Router { get; set; }
        #endregion

        #region DataStore
        /// <summary>
        /// The project being edited, or null for a new project.
        /// </summary>
        public Project Project { get; set; }
        /// <summary>
        /// Set only by a successful insert in Save; it supplies the UUID for the sections page and
        /// is passed on to the map page.
        /// </summary>
        public Project CreatedProject { get; set; }
        public ProjectFormFields form { get; set; }
        /// <summary>
        /// Address, Latitude and Longitude are what UpdateAddressFromDataStore copies into the
        /// form; Latitude and Longitude are also what Save stores.
        /// </summary>
        public string Address { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        #endregion

        #region Form
        /// <summary>
        /// Fills the form from the project being edited; a form that comes back from the map page
        /// keeps its values and takes the picked address and position.
        /// </summary>
        public void LoadProject()
        {
            // The form is built only once per interactor, so a later LoadProject keeps the user's
            // edits and only takes the stored address and position.
            if (form == null)
            {
                form = new ProjectFormFields();
                if (Project != null)
                {
                    form.Name = Project.Name;
                    form.LocationAddress = Project.LocationAddress;
                    form.PlacesID = Project.PlacesID;
                    Latitude = Project.PositionLat;
                    Longitude = Project.PositionLong;
                    // A position of exactly (0, 0) is treated as unset, so no position text is
                    // shown for it.
                    if (Latitude != 0 || Longitude != 0)
                    {
                        form.LatLong = FormatLatLong(Latitude, Longitude);
                    }
                }
            }
            else
            {
                UpdateAddressFromDataStore();
            }
            Presenter?.DisplayProjectInForm(form);
        }

        public void UpdateAddressFromDataStore()
        {
            if (form == null)
            {
                return;
            }
            // An empty Address leaves the typed address in place, and (0, 0) leaves the position
            // text unchanged.
            if (!string.IsNullOrEmpty(Address))
            {
                form.LocationAddress = Address;
            }
            if (Latitude != 0 || Longitude != 0)
            {
                form.LatLong = FormatLatLong(Latitude, Longitude);
            }
        }

        public void SetPlacesID(string places_id)
        {
            if (form != null)
            {
                form.PlacesID = places_id;
            }
        }

        public void SetLatLong(double lat, double lon)
        {
            Latitude = lat;
            Longitude = lon;
            if (form != null)
            {
                form.LatLong = FormatLatLong(lat, lon);
            }
            // A new position alone can make an edited project differ from the stored one, so the
            // save button is reevaluated.
            UpdateBottomButton();
        }

        /// <summary>
        /// "(51.51, -0.13)": two decimals, as the form shows it.
        /// </summary>
        private static string FormatLatLong(double latitude, double longitude)
        {
            // Math.Round with two digits rounds halves to even, and invariant culture keeps the
            // decimal mark a dot; trailing zeros are not padded, so 51.5 prints as 51.5.
            return $"({Math.Round(latitude, 2).ToString(CultureInfo.InvariantCulture)}, {Math.Round(longitude, 2).ToString(CultureInfo.InvariantCulture)})";
        }

        public void WatchFormUpdate()
        {
            if (form == null || _isFormWatched)
            {
                return;
            }
            // From here on every property change of the form reruns UpdateBottomButton.
            form.PropertyChanged += Form_PropertyChanged;
            _isFormWatched = true;
        }

        public void UnWatchFormUpdate()
        {
            if (form == null || !_isFormWatched)
            {
                return;
            }
            form.PropertyChanged -= Form_PropertyChanged;
            _isFormWatched = false;
        }

        private void Form_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateBottomButton();
        }

        public void ChangeOptionalSettingsVisible()
        {
            if (Presenter != null)
            {
                Presenter.IsOptionalSettingsVisible = !Presenter.IsOptionalSettingsVisible;
            }
        }
        #endregion

        #region IInteractor
        public void UpdateTitle()
        {
            Presenter?.DisplayTitle(Project == null
                ? StringService.GetLocalizedString("new_project_title_new")
                : StringService.GetLocalizedString("new_project_title_edit"));
        }

        public void UpdateSubtitle()
        {
            Presenter?.DisplaySubtitle(Project?.Name ?? string.Empty);
        }

        /// <summary>
        /// Saving needs a name and, when editing, a change.
        /// </summary>
        public void UpdateBottomButton()
        {
            if (Presenter == null)
            {
                return;
            }
            Presenter.DisplayButtonText(StringService.GetLocalizedString("save_text"));
            // An edit counts as changed when ValuesEqualTo reports a difference or the position
            // differs from the stored one. E.g. moving only the pin enables Save, a blank name
            // disables it whatever else changed, and a non-editable form keeps it off.
            bool hasName = !string.IsNullOrWhiteSpace(form?.Name);
            bool changed = Project == null || form == null || !form.ValuesEqualTo(Project) || Latitude != Project.PositionLat || Longitude != Project.PositionLong;
            Presenter.SetButtomButtonEnable(hasName && changed && (form?.IsEditable ?? true));
        }
        #endregion

        #region Actions
        /// <summary>
        /// Stores the new or edited project. A new project opens its sections list next.
        /// </summary>
        public void Save()
        {
            // Same rule as the button: nothing is saved without a non-blank name.
            if (form == null || string.IsNullOrWhiteSpace(form.Name))
            {
                return;
            }

            bool saved;
            bool isNew = Project == null;
            // Insert and update both run while holding ThreadResourceManager.DBLocker, so other
            // code locking it cannot interleave with these writes.
            lock (ThreadResourceManager.DBLocker)
            {
                if (isNew)
                {
                    // The name is trimmed and the position narrowed to float, so the stored
                    // coordinate can differ slightly from the double in the form.
                    var project = new Project
                    {
                        Name = form.Name.Trim(),
                        LocationAddress = form.LocationAddress,
                        PlacesID = form.PlacesID,
                        PositionLat = (float)Latitude,
                        PositionLong = (float)Longitude
                    };
                    saved = _dbwork.Add(project);
                    if (saved)
                    {
                        CreatedProject = project;
                    }
                }
                else
                {
                    // The edited fields are assigned only after Update reports success; EditedAt
                    // gets the current UTC stamp in seconds, and the saved flag then comes from
                    // CommitTransaction.
                    saved = _dbwork.Update(Project, false);
                    if (saved)
                    {
                        Project.Name = form.Name.Trim();
                        Project.LocationAddress = form.LocationAddress;
                        Project.PlacesID = form.PlacesID;
                        Project.PositionLat = (float)Latitude;
                        Project.PositionLong = (float)Longitude;
                        Project.EditedAt = DateTimeTool.GetUTCDateTimeStampInSecond();
                        saved = _dbwork.CommitTransaction();
                    }
                }
            }

            if (!saved)
            {
                Presenter?.DisplayFailure(StringService.GetLocalizedString("all_save_fail"));
                return;
            }

            // "i_update_data" tells subscribed pages that stored data changed.
            MessagingCenter.Send<object, object>(this, "i_update_data", null);
            if (isNew)
            {
                Presenter?.DisplaySuccess(StringService.GetLocalizedString("new_project_add_success"));
                // A new project goes on to its sections list through an interactor built from the
                // new UUID; an edit only goes back.
                Router?.RouteToListSections(new ListSectionsInteractor(CreatedProject.UUID));
            }
            else
            {
                Presenter?.DisplaySuccess(StringService.GetLocalizedString("new_project_update_success"));
                Router?.RouteBack();
            }
        }

        /// <summary>
        /// Demo projects are shown read-only; read-only (transferred) projects offer a request for
        /// access.
        /// </summary>
        public async Task CheckDemoAndReadyOnly()
        {
            // Nothing is checked for a new project, or before LoadProject has built the form.
            if (Project == null || form == null)
            {
                return;
            }
            if (Project.IsDemo)
            {
                // With IsEditable false, UpdateBottomButton disables saving.
                form.IsEditable = false;
                UpdateBottomButton();
                Presenter?.DisplayAlert(null, string.Format(StringService.GetLocalizedString("all_template_msg_only_for_view"), Project.Name));
            }
            else if (Project.IsReadOnly)
            {
                form.IsEditable = false;
                UpdateBottomButton();
                // The button labels are in swapped places compared with the other confirms here,
                // so true stands for Cancel and only false opens the request-access page.
                var cancel = await Dialog.ConfirmAsync(null,
                    StringService.GetLocalizedString("all_template_msg_project_read_only_request_access"),
                    StringService.GetLocalizedString("all_cancel_capital"),
                    StringService.GetLocalizedString("all_request_access"));
                if (!cancel)
                {
                    Router?.RouteToRequestAccess(new EditProfileInteractor
                    {
                        Project = Project,
                        IsRequestProjectAccess = true
                    });
                }
            }
        }

        /// <summary>
        /// Leaves the form, asking first when it holds unsaved changes.
        /// </summary>
        public async Task CancelAsync()
        {
            // A new form counts as changed once a name or address is typed; an existing project's
            // form counts once ValuesEqualTo reports a difference. A non-editable form never
            // prompts.
            bool hasChanges = form != null && form.IsEditable && (Project == null
                ? !string.IsNullOrWhiteSpace(form.Name) || !string.IsNullOrWhiteSpace(form.LocationAddress)
                : !form.ValuesEqualTo(Project));
            if (hasChanges && !await Dialog.ConfirmAsync(null,
                StringService.GetLocalizedString("all_msg_unsaved"),
                StringService.GetLocalizedString("all_ok_uppercase"),
                StringService.GetLocalizedString("all_cancel_uppercase")))
            {
                return;
            }
            Router?.RouteBack();
        }

        public void RouteToProjectLocationPage()
        {
            // Passing the form object itself lets the map page work on the same ProjectFormFields
            // this interactor keeps.
            Router?.RouteToProjectLocationPage(new ProjectLocationInteractor
            {
                Project = Project,
                CreatedProject = CreatedProject,
                FormFields = form,
                Address = form?.LocationAddress,
                Latitude = Latitude,
                Longitude = Longitude
            });
        }
        #endregion

        #region Maps service
        /// <summary>
        /// Address suggestions of the maps service for the typed text; an empty list when the
        /// service gives none or cannot be reached.
        /// </summary>
        public async Task<List<AddressHelper>> GetAddresses(string address)
        {
            var addresses = new List<AddressHelper>();
            // Blank input returns the empty list without any request.
            if (string.IsNullOrWhiteSpace(address))
            {
                return addresses;
            }
            try
            {
                // The input is escaped for the query string, and every request of this interactor
                // carries the same session token.
                var response = await HttpServiceManager.GetStringAsync(requestUri: string.Format(CultureInfo.InvariantCulture,
                    "{0}?input={1}&key={2}&sessiontoken={3}",
                    GTConstant.GoogleAutocompleteURL, Uri.EscapeDataString(address), GTConstant.GoogleMapsKey, _mapsSessionID));
                // Each prediction's description and place_id become one suggestion; a response
                // without a predictions array gives none.
                var predictions = JObject.Parse(response)["predictions"] as JArray;
                if (predictions != null)
                {
                    foreach (var prediction in predictions)
                    {
                        addresses.Add(new AddressHelper
                        {
                            AddressString = (string)prediction["description"],
                            AddressID = (string)prediction["place_id"]
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, from the network or the JSON, is logged, and the suggestions
                // collected before it are returned.
                Logger.Debug(e);
            }
            return addresses;
        }

        /// <summary>
        /// Looks the address up and keeps its position; returns the position as the form shows it,
        /// or an empty text when the address is not found.
        /// </summary>
        public async Task<string> GetLatLong(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                return string.Empty;
            }
            try
            {
                var response = await HttpServiceManager.GetStringAsync(requestUri: string.Format(CultureInfo.InvariantCulture,
                    "{0}?address={1}&key={2}",
                    GTConstant.GoogleGeocodeURL, Uri.EscapeDataString(address), GTConstant.GoogleMapsKey));
                // Only the first result is used; the null-conditional steps turn a missing or
                // empty results array, or missing geometry, into not found.
                var location = JObject.Parse(response)["results"]?.First?["geometry"]?["location"];
                if (location != null)
                {
                    // SetLatLong stores the position and refreshes the button; the looked-up text
                    // then replaces the form's address.
                    SetLatLong((double)location["lat"], (double)location["lng"]);
                    if (form != null)
                    {
                        form.LocationAddress = address;
                    }
                    // Without a form, the same text is built straight from the stored position.
                    return form?.LatLong ?? FormatLatLong(Latitude, Longitude);
                }
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }
            return string.Empty;
        }
        #endregion
    }
}

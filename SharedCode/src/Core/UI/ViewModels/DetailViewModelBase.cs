/*
 * Base for detail pages that edit one entity with an optional image. Changes are found by
 * comparing Entity with OriginalEntity through Equals. The bottom save command is enabled only
 * while account and entity allow editing, the name is non-blank and something changed, and leaving
 * with such changes asks for confirmation. The shared image picker is subscribed while the page is
 * visible; picked bytes, or else the entity's ImageLink, decide what PickedImage shows and whether
 * the view is in add or edit mode. Entry handlers cap numeric input length per platform.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.DAL.DBModel;
using Core.DAL.DBServices;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Custom.ImagePicker;
using Core.Utility.EventArgs;
using Core.Utility.Messages;
using Core.Utility.Properties;
using Core.Utility.Services;
using Xamarin.Forms;

namespace Core.UI.ViewModels
{
    public abstract class DetailViewModelBase<T> : OptionalSettingHostViewModelBase, IImagePickerHost
        where T : IEntity, IEntityWithImage, new()
    {
        /// <summary>
        /// Snapshot the subclass sets for comparison; while it is null the comparison throws and is
        /// treated as no change.
        /// </summary>
        public T OriginalEntity { get; protected set; }
        
        public bool IsDataSaved = false;

        /// <summary>
        /// Any exception counts as unchanged, which keeps the save command disabled and skips the
        /// unsaved-changes prompt.
        /// </summary>
        protected virtual bool IsEntityValuesChanged()
        {
            try
            {
                var originalEntity = OriginalEntity;
                return !(originalEntity.Equals(Entity));
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                return false;
            }
        }
        
        public DetailPageOpenType OpenPageFor { get; set; }

        /// <summary>
        /// E.g. a name of "  " trims to length 0, so saving stays disabled even if other values
        /// changed.
        /// </summary>
        public virtual bool CanUpdate => Entity.Name != null && Entity.Name.Trim().Length > 0 && IsEntityValuesChanged();
        protected DALServiceManager DalServiceManager { get; private set; } = DALServiceManager.UISingleton();
        
        /// <summary>
        /// The new() constraint lets Entity start as an empty instance before a subclass loads real
        /// data.
        /// </summary>
        public T Entity { get; protected set; } = new T();

        private ICommand _bottomButtonCommand;

        /// <summary>
        /// One shared picker instance; the handler is attached on Appearing and detached on
        /// Disappearing, so only the visible page reacts to picks.
        /// </summary>
        protected ImagePicker imagePickerInstance = ImagePicker.Instance();
        
        public DetailViewModelBase(Page page) : base(page)
        {
            // SetExecutableCommands runs first, while Entity is still new with a null Name, so the
            // command starts disabled and gets the disabled colour.
            SetExecutableCommands();
            InitImpImagePicker();
            page.Appearing += (sender, e) =>
            {
                imagePickerInstance.ImagePicked += OnImagePicked;
                IsDemoOrReadOnly();
            };

            page.Disappearing += (sender, e) =>
            {
                imagePickerInstance.ImagePicked -= OnImagePicked;
            };
        }

        /// <summary>
        /// All four conditions must hold: not archived, not demo, not read-only, and the base
        /// class's account check.
        /// </summary>
        public override bool CanEdit()
        {
            return !IsArchivedEntity() && !IsDemoEntity() && !IsReadOnlyEntity() && base.CanEdit();
        }

        /// <summary>
        /// Null bytes without the delete flag are ignored; with it, ImageLink is emptied and the
        /// null bytes switch the view back to add mode.
        /// </summary>
        private void OnImagePicked(object imagePicker, ImagePickedEventArgs pickerArgs)
        {
            var imageBytes = pickerArgs.ImageBytes;
            if (imageBytes == null)
            {
                if (!pickerArgs.IsToDelete)
                {
                    return;
                }
                Entity.ImageLink = string.Empty;
            }
            PickedImageBytes = imageBytes;
        }

        public ICommand BottomButtonCommand
        {
            get { return _bottomButtonCommand; }
            // The background colour is chosen only when a command is assigned; later
            // ChangeCanExecute calls do not recolour it.
            set
            {
                _bottomButtonCommand = value;
                OnPropertyChanged(nameof(BottomButtonCommand));
                
                if (CanEdit() && CanUpdate)
                {
                    BackgroundColor = ThemeManager.Current.LannelorBackgroundColor;
                }
                else
                {
                    BackgroundColor = ThemeManager.Current.TextColorDisabled;
                }

            }
        }

        public bool Executable()
        {
            return CanEdit() && CanUpdate;
        }
        
        /// <summary>
        /// The cast requires the command to be a Xamarin.Forms Command; ChangeCanExecute makes
        /// bound controls query Executable again.
        /// </summary>
        public void ReEvaluateExecutionOfCommands()
        {
            ((Xamarin.Forms.Command)BottomButtonCommand).ChangeCanExecute();
        }

        public void SetExecutableCommands()
        {
            // The command starts SaveAsync without awaiting it; Executable decides whether the
            // button can fire.
            BottomButtonCommand = new Xamarin.Forms.Command(() => SaveAsync(), Executable);
        }

        public abstract Task SaveAsync();

        /// <summary>
        /// AboutToLeave blocks repeated back presses; it is cleared when the user cancels the
        /// prompt or an exception occurs, so leaving can be retried.
        /// </summary>
        public override async void BackButtonPressed(object obj)
        {
            try
            {
                if (!AboutToLeave)
                {
                    AboutToLeave = true;

                    ServiceLocator.GetService<IKeyboardHelper>().HideKeyboard();

                    // The prompt appears only if the user could have saved and values differ;
                    // read-only views leave directly.
                    if (CanEdit() && IsEntityValuesChanged())
                    {
                        MessagingCenter.Send<object, Message>(this, "message", 
                            new Message()
                            {
                                Type = MessageType.DialogMessageYesNo,
                                Text = StringService.GetLocalizedString("all_msg_unsaved"),
                                ConfirmAction = (arg) =>
                                {
                                    OpenPageFor = DetailPageOpenType.View;
                                    base.BackButtonPressed(obj);
                                },
                                CancelAction = (arg) =>
                                {
                                    AboutToLeave = false;
                                }
                            });
                        // Returning here leaves navigation to the dialog's confirm action.
                        return;

                    }

                    OpenPageFor = DetailPageOpenType.View;
                    base.BackButtonPressed(obj);
                }
            }
            catch (Exception)
            {
                AboutToLeave = false;
            }
        }

        public string Name
        {
            get { return Entity.Name; }
            set
            {
                // Empty text is stored as null so CanUpdate treats it as no name; every change
                // re-evaluates the save command.
                if ((string.IsNullOrEmpty(value)))
                {
                    Entity.Name = null;
                }
                else
                {
                    Entity.Name = value;
                }

                OnPropertyChanged(nameof(Name));
                ReEvaluateExecutionOfCommands();
            }
        }

        /// <summary>
        /// Both platform tests mean more than seven characters, and only the last one is dropped,
        /// e.g. "12345678" becomes "1234567"; other platforms are left untouched.
        /// </summary>
        public void HandleValueChangedOnEntryNumericTextBoxKeep7Digits(object sender, TextChangedEventArgs e)
        {
            if (sender is Entry entry3)
            {
                string valueString = entry3.Text;
                bool tooMuchDigits = false;
                if (valueString != null)
                {
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android:
                            tooMuchDigits = (valueString.Length >= 8);
                            break;
                        case Device.iOS:
                            tooMuchDigits = (valueString.Length > 7);
                            break;
                        default:
                            break;
                    }

                    if (tooMuchDigits)
                    {
                        valueString = valueString.Remove(valueString.Length - 1);
                    }

                    entry3.Text = valueString;

                }
            }

        }

        public void HandleValueChangedOnEntryNumericTextBoxKeep4Digits(object sender, TextChangedEventArgs e)
        {
            if (sender is Entry entry3)
            {
                string valueString = entry3.Text;
                bool tooMuchDigits = false;
                if (valueString != null)
                {
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android:
                            // The limit is four characters on both platforms, e.g. "12345" becomes
                            // "1234".
                            tooMuchDigits = (valueString.Length >= 5);
                            break;
                        case Device.iOS:
                            tooMuchDigits = (valueString.Length > 4);
                            break;
                        default:
                            break;
                    }

                    // A minus sign beyond the first position drops the last character, e.g. "12-"
                    // becomes "12" while "-12" is kept; together with the length rule up to two
                    // characters can go in one pass.
                    if (valueString.Contains("-") && valueString.LastIndexOf("-", StringComparison.CurrentCulture) > 0)
                    {
                        valueString = valueString.Remove(valueString.Length - 1);
                    }

                    if (tooMuchDigits)
                    {
                        valueString = valueString.Remove(valueString.Length - 1);
                    }

                    // Written back only when something was removed.
                    if (entry3.Text != valueString)
                    {
                        entry3.Text = valueString;
                    }
                }
            }
        }

        /// <summary>
        /// Same rules as the four-digit handler with a limit of six characters, e.g. "1234567"
        /// becomes "123456".
        /// </summary>
        public void HandleValueChangedOnEntryNumericTextBoxKeep6Digits(object sender, TextChangedEventArgs e)
        {
            if (sender is Entry entry3)
            {
                string valueString = entry3.Text;
                bool tooMuchDigits = false;
                if (valueString != null)
                {
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android:
                            tooMuchDigits = (valueString.Length >= 7);
                            break;
                        case Device.iOS:
                            tooMuchDigits = (valueString.Length > 6);
                            break;
                        default:
                            break;
                    }

                    if (valueString.Contains("-") && valueString.LastIndexOf("-", StringComparison.CurrentCulture) > 0)
                    {
                        valueString = valueString.Remove(valueString.Length - 1);
                    }

                    if (tooMuchDigits)
                    {
                        valueString = valueString.Remove(valueString.Length - 1);
                    }

                    if (entry3.Text != valueString)
                    {
                        entry3.Text = valueString;
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is awaited here; stored image bytes are used when present, otherwise null makes
        /// PickedImage fall back to ImageLink.
        /// </summary>
        protected async Task LoadImageAsync()
        {
            if (Entity.Image?.ImageBytes != null)
            {
                UpdatePickImageBytes(Entity.Image.ImageBytes);
                return;
            }
            UpdatePickImageBytes(null);
        }

        #region ImagePicker

        public ImagePickerView ImagePickerView { get; protected set; }
        public ContentPage hostPage { get; set; }

        public ICommand AddImageCommand { get; private set; }
        public ICommand EditImageCommand { get; private set; }
        public ICommand ViewImageCommand { get; private set; }

        public void InitImpImagePicker()
        {
            // The cast throws if ContextPage is not a ContentPage; the view starts in add mode.
            hostPage = (ContentPage)ContextPage;
            
            AddImageCommand = new Command(() => UpdateImageAsync(false));
            EditImageCommand = new Command(() => UpdateImageAsync(true));

            ViewImageCommand = new Command(() => ViewImage());

            IsAddingImage = true;
        }
		
		/// <summary>
		/// Opens the image page with this view model as parameter, guarded by AboutToLeave against
		/// double taps.
		/// </summary>
		private void ViewImage()
        {
            if (!AboutToLeave)
            {
                AboutToLeave = true;
                var navigationService = ServiceLocator.GetService<INavigationService>();
                navigationService.NavigateAsync("Image", this);
            }
        }

        private string _textAddImage;

        public string TextAddImage
        {
            get { return _textAddImage; }
            set
            {
                _textAddImage = value;
                OnPropertyChanged(nameof(TextAddImage));
            }
        }

        private bool _isAddingImage;

        public bool IsAddingImage
        {
            get
            {
                return _isAddingImage;
            }
            set
            {
                _isAddingImage = value;
                OnPropertyChanged(nameof(IsAddingImage));
                // IsEditingImage is derived from this flag, so both are announced together.
                OnPropertyChanged(nameof(IsEditingImage));
            }
        }

        public bool IsEditingImage => !_isAddingImage;

        private byte[] _pickedImageBytes;

        public virtual byte[] PickedImageBytes
        {
            get { return _pickedImageBytes; }
            set
            {
                UpdatePickImageBytes(value);
            }
        }

        void UpdatePickImageBytes(byte[] value)
        {
            // Any explicitly set source is discarded so PickedImage is rebuilt from the new bytes
            // or link.
            _pickedImage = null;

            _pickedImageBytes = value;

            // Add mode and the short 50 height apply only when there are no bytes and ImageLink is
            // null or empty; otherwise edit mode with height 200.
            if (value == null && (Entity.ImageLink == null || Entity.ImageLink == string.Empty))
            {
                IsAddingImage = true;
                if (ImagePickerView != null)
                {
                    ImagePickerView.HeightRequest = 50;
                }
            }
            else
            {
                IsAddingImage = false;
                if (ImagePickerView != null)
                {
                    ImagePickerView.HeightRequest = 200;
                }
            }

            NotifyPropertyChanged(nameof(PickedImage));
        }

        private ImageSource _pickedImage;

        /// <summary>
        /// Precedence: an explicitly set source, then picked bytes through a new MemoryStream per
        /// call, then ImageLink as a cached URI, else null.
        /// </summary>
        public ImageSource PickedImage
        {
            get
            {
                if (_pickedImage != null)
                {
                    return _pickedImage;
                }

                if (PickedImageBytes != null)
                {
                    return ImageSource.FromStream(() => { return new System.IO.MemoryStream(PickedImageBytes); });
                }
                if (Entity.ImageLink != null)
                {
                    return new UriImageSource() { CachingEnabled = true, Uri = new Uri(PropertyGenerator.GetAzureImageURI(Entity.ImageLink)) };
                }

                return null;
            }
            set
            {
                _pickedImage = value;
                NotifyPropertyChanged(nameof(PickedImage));
            }
        }

        /// <summary>
        /// For the picker, editability follows only the current account's EditGranted, not
        /// CanEdit's archive, demo and read-only checks.
        /// </summary>
        bool IImagePickerHost.IsImageEditable => Authentication.Model.Account.Current.EditGranted;

        private void UpdateImageAsync(bool hasDelete)
        {
            // The dialog opens only when CanEdit passes; hasDelete is false for the add command
            // and true for the edit command.
            if (CanEdit())
            {
                imagePickerInstance.showImagePickerDialogAsync(hostPage, hasDelete);
            }
        }

        #endregion
    }
}

/*
 * Builds an add label and a preview (image plus edit button) whose text, image and visibility bind
 * to the view model. All taps go through Run, so every command passes the same checks. The three
 * commands are read from private bindable properties bound by path, so the view always runs
 * whatever command the current BindingContext exposes. The add label follows IsAddingImage and the
 * preview follows IsEditingImage; each part's visibility depends only on its own flag.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Core.Utility.Custom.ImagePicker
{
    /// <summary>
    /// The image field of a form, bound to its page's view model: while IsAddingImage it shows
    /// TextAddImage and runs AddImageCommand when tapped; otherwise it shows PickedImage, which
    /// opens with ViewImageCommand, and an edit button running EditImageCommand. Adding and
    /// editing do nothing when the binding context is an IImagePickerHost that does not allow
    /// editing.
    /// </summary>
    public class ImagePickerView : ContentView
    {
        /// <summary>
        /// These properties only hold the bound commands for Run to read through GetValue; being
        /// private, they cannot be set from outside.
        /// </summary>
        static readonly BindableProperty AddImageCommandProperty =
            BindableProperty.Create("AddImageCommand", typeof(ICommand), typeof(ImagePickerView));

        static readonly BindableProperty EditImageCommandProperty =
            BindableProperty.Create("EditImageCommand", typeof(ICommand), typeof(ImagePickerView));

        static readonly BindableProperty ViewImageCommandProperty =
            BindableProperty.Create("ViewImageCommand", typeof(ICommand), typeof(ImagePickerView));

        public ImagePickerView()
        {
            this.SetBinding(AddImageCommandProperty, "AddImageCommand");
            this.SetBinding(EditImageCommandProperty, "EditImageCommand");
            this.SetBinding(ViewImageCommandProperty, "ViewImageCommand");

            var addLabel = new Label { Margin = new Thickness(15, 10), TextColor = Color.Gray };
            addLabel.SetBinding(Label.TextProperty, "TextAddImage");
            addLabel.SetBinding(IsVisibleProperty, "IsAddingImage");
            addLabel.GestureRecognizers.Add(TapRunning(AddImageCommandProperty, true));

            var image = new Image { Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.FillAndExpand };
            image.SetBinding(Image.SourceProperty, "PickedImage");
            image.GestureRecognizers.Add(TapRunning(ViewImageCommandProperty, false));

            var edit = new Button { Text = StringService.GetLocalizedString("all_edit"), HorizontalOptions = LayoutOptions.End };
            edit.Clicked += (sender, e) => Run(EditImageCommandProperty, true);

            var preview = new StackLayout { Children = { image, edit } };
            preview.SetBinding(IsVisibleProperty, "IsEditingImage");

            Content = new StackLayout { Children = { addLabel, preview } };
        }

        TapGestureRecognizer TapRunning(BindableProperty commandProperty, bool needsEditing)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => Run(commandProperty, needsEditing);
            return tap;
        }

        /// <summary>
        /// Checks run in order. A disabled view ignores every tap. Adding and editing (needsEditing
        /// true) are ignored when the context is an IImagePickerHost with IsImageEditable false,
        /// while viewing skips that check, as does any context that is not an IImagePickerHost. The
        /// command then runs only if it is bound and CanExecute(null) returns true.
        /// </summary>
        void Run(BindableProperty commandProperty, bool needsEditing)
        {
            if (!IsEnabled)
            {
                return;
            }

            if (needsEditing && BindingContext is IImagePickerHost host && !host.IsImageEditable)
            {
                return;
            }

            var command = (ICommand)GetValue(commandProperty);
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}

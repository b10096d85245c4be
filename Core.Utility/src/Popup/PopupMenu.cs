/*
 * Wraps a PopupDialog around a menu view built from the host page's binding context. The view
 * shows a bold MenuTitle, a ListView of AllMenuItems with each ImageMenuItem's Image and Title,
 * and a Cancel button bound to DismissMenu. Show simply forwards to the dialog.
 */
using Core.Utility.Custom;
using Xamarin.Forms;

namespace Core.Utility.Popup
{
    /// <summary>
    /// Action menu shown as a popup over a page whose binding context is an
    /// IPopupMenuHost&lt;ImageMenuItem&gt;: the host's MenuTitle above its AllMenuItems. Picking an
    /// entry closes the menu and runs the entry's Command; Cancel runs the host's DismissMenu.
    /// The page needs a PopupLayout as its content, as for PopupDialog.
    /// </summary>
    public class PopupMenu
    {
        readonly PopupDialog _dialog;

        public PopupMenu(Page hostPage, double height)
        {
            // The page's binding context is read once, here, so a context assigned to the page
            // later does not reach the menu.
            _dialog = new PopupDialog(hostPage, CreateMenuView(hostPage.BindingContext), height);
        }

        public bool Show
        {
            get => _dialog.Show;
            set => _dialog.Show = value;
        }

        ContentView CreateMenuView(object host)
        {
            var title = new Label { FontAttributes = FontAttributes.Bold, FontSize = 18, Margin = new Thickness(15, 10) };
            title.SetBinding(Label.TextProperty, "MenuTitle");

            var list = new ListView
            {
                RowHeight = 60,
                ItemTemplate = new DataTemplate(() =>
                {
                    var icon = new Image { WidthRequest = 30, HeightRequest = 30, VerticalOptions = LayoutOptions.Center };
                    icon.SetBinding(Image.SourceProperty, nameof(ImageMenuItem.Image));
                    var text = new Label { VerticalOptions = LayoutOptions.Center };
                    text.SetBinding(Label.TextProperty, nameof(ImageMenuItem.Title));
                    return new ViewCell
                    {
                        View = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Padding = new Thickness(15, 5),
                            Spacing = 15,
                            Children = { icon, text },
                        },
                    };
                }),
            };
            list.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "AllMenuItems");
            list.ItemTapped += (sender, e) =>
            {
                // Clearing the selection keeps no row highlighted after a tap.
                list.SelectedItem = null;
                // The menu is hidden before the command runs. The command runs only when the
                // tapped item is an ImageMenuItem whose Command is set and CanExecute(null)
                // returns true.
                Show = false;
                if (e.Item is ImageMenuItem item && item.Command != null && item.Command.CanExecute(null))
                {
                    item.Command.Execute(null);
                }
            };

            var cancel = new Button { Text = StringService.GetLocalizedString("all_cancel_capital") };
            cancel.SetBinding(Button.CommandProperty, "DismissMenu");

            // The view's context is set explicitly to the host, so MenuTitle, AllMenuItems and
            // DismissMenu resolve on it wherever PopupDialog places this view.
            return new ContentView
            {
                BindingContext = host,
                BackgroundColor = Color.White,
                Content = new StackLayout { Spacing = 0, Children = { title, list, cancel } },
            };
        }
    }
}

/*
 * Defines the view models for an archived projects list: a search-text holder for filtering, and a
 * row type bound to a Project entity. The row derives its title, subtitle, icons, aspect and
 * visibility from the entity in SetDisplayedValues. The base class calls that method when a
 * non-null entity is assigned and, for entities that notify, on each of their property changes.
 * The title color follows the entity's read-only flag.
 */
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Custom;
using Xamarin.Forms;
using SharedCode.UI.Models;

namespace SharedCore.UI.Scene.ArchivedProjects
{
    public class ArchivedProjectsModel
    {
        public class FilterFormFileds : ObservableObject
        {
            /// <summary>
            /// This is a public field, so writing it directly skips the notification that
            /// SearchText raises.
            /// </summary>
            public string _searchText;
            public string SearchText
            {
                get { return _searchText; }
                set
                {
                    this.SetProperty(ref _searchText, value);
                }
            }
        }

        public class DisplayedProject : DisplayedListDBItemBase<Core.DAL.DBModel.Project>
        {

            #region variables

            private string _title;
            private FormattedString _subTitle;
            private ImageSource _leftImage;
            private Aspect _aspectRatio;
            private bool _isVisible;
            private ImageSource _rightImage;
            private bool _isreadonly = false;
            #endregion

            #region ui elements - setters & getters

            public virtual string Title
            {
                get { return _title; }
                set
                {
                    this.SetProperty(ref _title, value);
                }
            }

            public virtual FormattedString Subtitle
            {
                get { return _subTitle; }
                set
                {
                    this.SetProperty(ref _subTitle, value);
                }
            }

            public virtual ImageSource LeftImage
            {
                get { return _leftImage; }
                set
                {
                    this.SetProperty(ref _leftImage, value);
                }
            }
            public virtual Aspect AspectRatio
            {
                get { return _aspectRatio; }
                set
                {
                    this.SetProperty(ref _aspectRatio, value);
                }
            }

            public virtual bool IsVisible
            {
                get { return _isVisible; }
                set
                {
                    this.SetProperty(ref _isVisible, value);
                }
            }

            public virtual ImageSource RightImage
            {
                get { return _rightImage; }
                set { SetProperty(ref _rightImage, value); }
            }

            public virtual bool Isreadonly
            {
                get => _isreadonly;
                set { SetProperty(ref _isreadonly, value); }
            }

            /// <summary>
            /// Gray for read-only rows and the theme title color otherwise. The value is computed
            /// on each read and never notified on its own.
            /// </summary>
            public Color TitleTextColor => Isreadonly ? Color.Gray: ThemeManager.Current.TitleColor;
            #endregion

            #region IDisplayedListDBItem Interface implementation

            /// <summary>
            /// Whenever the CRUD operation of a DBEntity is synced this method will be called
            /// this method will set all Displayed related values from the sycned child object
            /// </summary>
            public override void SetDisplayedValues()
            {
                // A null project name becomes an empty title.
                Title = DBEntity.Name ?? "";
                Subtitle = DBEntity.LastUpdateString;
                // Only projects that are neither demo nor read get the notify icon. For example,
                // IsDemo false with IsRead false gives the notify icon, while IsDemo true with
                // IsRead false gives the plain icon.
                if(!DBEntity.IsDemo && !DBEntity.IsRead)
                {
                    LeftImage = ResourceManager.GetIconOfProjectNotify();
                }
                else
                {
                    LeftImage = ResourceManager.GetIconOfProject();
                }

                // Writes the field directly rather than going through Isreadonly. No notification
                // is raised here for Isreadonly or TitleTextColor, so the new value appears on
                // their next read.
                if (DBEntity.IsReadOnly)
                {
                    _isreadonly = true;
                }
                else
                {
                    _isreadonly = false;
                }

                RightImage = ResourceManager.GetIconOf3dotMenu();
                AspectRatio = Aspect.AspectFill;
                IsVisible = true;
            }

            #endregion

            #region commands

            /// <summary>
            /// MoreCommand and DeleteCommand each build a new Command on every read. The command
            /// ignores its parameter and only writes a debug log line.
            /// </summary>
            public Command MoreCommand
            {
                get
                {
                    return new Command((obj) =>
                    {
                        Logger.Debug("", "MoreCommand");
                    });
                }
            }

            public Command DeleteCommand
            {
                get
                {
                    return new Command((obj) =>
                    {
                        Logger.Debug("", "DeleteCommand");
                    });
                }
            }
            #endregion
        }
    }
}

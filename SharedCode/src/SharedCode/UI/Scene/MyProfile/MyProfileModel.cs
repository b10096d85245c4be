using Core.Utility.Custom;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.MyProfile
{
    /// <summary>
    /// Models of the profile scene.
    /// </summary>
    public class MyProfileModel
    {
        /// <summary>
        /// What the profile page shows about the signed-in user. Each setter raises a change only
        /// when the value differs.
        /// </summary>
        public class MyProfileFormFields : ObservableObject
        {
            private string _firstName;
            private string _lastName;
            private string _fullName;
            private string _userName;
            private string _companyName;
            private string _role;
            private ImageSource _profileImage = "profileicon.png";

            public string FirstName
            {
                get => _firstName;
                set => SetProperty(ref _firstName, value);
            }

            public string LastName
            {
                get => _lastName;
                set => SetProperty(ref _lastName, value);
            }

            /// <summary>
            /// First and last name joined by a space; the user name when both are empty.
            /// </summary>
            public string FullName
            {
                get => _fullName;
                set => SetProperty(ref _fullName, value);
            }

            public string UserName
            {
                get => _userName;
                set => SetProperty(ref _userName, value);
            }

            public string CompanyName
            {
                get => _companyName;
                set => SetProperty(ref _companyName, value);
            }

            public string Role
            {
                get => _role;
                set => SetProperty(ref _role, value);
            }

            /// <summary>
            /// The stored profile photo, or the default profile icon.
            /// </summary>
            public ImageSource ProfileImage
            {
                get => _profileImage;
                set => SetProperty(ref _profileImage, value);
            }
        }
    }
}

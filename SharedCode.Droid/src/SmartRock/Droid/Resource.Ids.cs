#pragma warning disable 1591

namespace SmartRock.Droid {
    
    
    // The resource ids the app's code names, as the Xamarin.Android build generates them from the
    // app's resources (aapt numbering: package 0x7F, one type byte per resource type, entries in
    // name order).
    public partial class Resource {
        
        public partial class Drawable {
            
            // aapt resource value: 0x7F070000
            public const int Ai_blue = 2131165184;
            
            // aapt resource value: 0x7F070001
            public const int all_backgroundcheckmarkblackicon = 2131165185;
            
            // aapt resource value: 0x7F070002
            public const int all_backgroundexclamationmarkblackicon = 2131165186;
            
            // aapt resource value: 0x7F070003
            public const int app_icon = 2131165187;
            
            // aapt resource value: 0x7F070004
            public const int ic_logo_sandbox = 2131165188;
            
            // aapt resource value: 0x7F070005
            public const int logo = 2131165189;
            
            static Drawable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Drawable() {
            }
        }
        
        public partial class Id {
            
            // aapt resource value: 0x7F080000
            public const int alertImage = 2131230720;
            
            // aapt resource value: 0x7F080001
            public const int alertmessage = 2131230721;
            
            // aapt resource value: 0x7F080002
            public const int txtAlertTitle = 2131230722;
            
            static Id() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Id() {
            }
        }
        
        public partial class Layout {
            
            // aapt resource value: 0x7F0B0000
            public const int Tabbar = 2131427328;
            
            // aapt resource value: 0x7F0B0001
            public const int Toolbar = 2131427329;
            
            // aapt resource value: 0x7F0B0002
            public const int fragment_bluetooth = 2131427330;
            
            // aapt resource value: 0x7F0B0003
            public const int fragment_image_header = 2131427331;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
        
        public partial class Style {
            
            // aapt resource value: 0x7F100000
            public const int CenterDialogTheme = 2131755008;
            
            // aapt resource value: 0x7F100001
            public const int MyTheme = 2131755009;
        }
    }
}
#pragma warning restore 1591

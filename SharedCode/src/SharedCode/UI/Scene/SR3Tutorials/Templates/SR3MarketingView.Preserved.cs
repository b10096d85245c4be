using SharedCode.UI.Scene.SmartRockDetail.Tabs.BatteryLUX;
using Xamarin.Forms.Internals;

namespace SharedCode.UI.Scene.SR3Tutorials.Templates {
    [Preserve(AllMembers = true)]
    public partial class SR3MarketingView {
        public SR3MarketingView() {
            InitializeComponent();
        }
    }
}

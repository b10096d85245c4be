using Xamarin.Forms.Internals;

namespace SharedCode.UI.Scene.SR3Tutorials.Templates {
    [Preserve(AllMembers = true)]
    public partial class SR3MarketingView {
    }
}

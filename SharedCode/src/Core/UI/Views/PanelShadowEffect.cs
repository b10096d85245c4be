using Xamarin.Forms;

namespace Core.UI.Views
{
    /// <summary>
    /// Shadow under a panel (the detail page of the side menu); drawn by the platform's
    /// "SharedCode.PanelShadowEffect" when one is registered, otherwise the panel has none.
    /// </summary>
    public class PanelShadowEffect : RoutingEffect
    {
        public PanelShadowEffect() : base("SharedCode.PanelShadowEffect")
        {
        }

        /// <summary>
        /// Height of the shadow, in device-independent units.
        /// </summary>
        public float Elevation { get; set; }
    }
}

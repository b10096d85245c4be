// Stand-in for the Syncfusion SfPopupLayout control: holds a PopupView and shows it over its
// content while IsOpen (Show/Dismiss set it).
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    /// <summary>
    /// Show, Dismiss and a tap outside without StaysOpen all set IsOpen, whose change handler
    /// builds PopupView and shows it over the content, or else removes the shown popup.
    /// </summary>
    public class SfPopupLayout : Syncfusion.SfPopupLayout.XForms.PopupLayout
    {
        public static readonly BindableProperty PopupViewProperty = BindableProperty.Create(nameof(PopupView), typeof(PopupView), typeof(SfPopupLayout),
            propertyChanged: (b, o, n) => ((SfPopupLayout)b).OnPopupViewChanged());
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopupLayout), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfPopupLayout)b).OnIsOpenChanged((bool)n));
        public static readonly BindableProperty StaysOpenProperty = BindableProperty.Create(nameof(StaysOpen), typeof(bool), typeof(SfPopupLayout), false);

        public PopupView PopupView { get => (PopupView)GetValue(PopupViewProperty); set => SetValue(PopupViewProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        /// <summary>When true a tap outside the popup leaves it open.</summary>
        public bool StaysOpen { get => (bool)GetValue(StaysOpenProperty); set => SetValue(StaysOpenProperty, value); }

        public void Show() => IsOpen = true;

        public void Dismiss() => IsOpen = false;

        /// <summary>What a tap outside the popup does.</summary>
        public void TapOutside()
        {
            if (!StaysOpen)
                Dismiss();
        }

        void OnIsOpenChanged(bool open)
        {
            if (open && PopupView != null)
            {
                PopupView.Build(this);
                ShowPopup(PopupView);
            }
            else
            {
                DismissPopup();
            }
        }

        void OnPopupViewChanged()
        {
            if (IsOpen)
                OnIsOpenChanged(true);
        }
    }
}

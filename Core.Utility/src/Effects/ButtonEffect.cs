using System.Linq;
using Xamarin.Forms;

namespace Core.Utility.Effects
{
    /// <summary>
    /// Attached property IsBorderless: a button that sets it is drawn without its platform frame
    /// (border and raised background), for icon buttons. The drawing is done by the platform's
    /// "SharedCode.BorderlessButtonEffect" when one is registered; otherwise the button keeps its
    /// normal look.
    /// </summary>
    public static class ButtonEffect
    {
        public static readonly BindableProperty IsBorderlessProperty =
            BindableProperty.CreateAttached("IsBorderless", typeof(bool), typeof(ButtonEffect), false, propertyChanged: OnIsBorderlessChanged);

        public static bool GetIsBorderless(BindableObject view)
        {
            return (bool)view.GetValue(IsBorderlessProperty);
        }

        public static void SetIsBorderless(BindableObject view, bool value)
        {
            view.SetValue(IsBorderlessProperty, value);
        }

        /// <summary>
        /// Adds the effect when the flag is set and takes it off again when it is cleared.
        /// </summary>
        private static void OnIsBorderlessChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is Element element))
                return;

            var effect = element.Effects.OfType<BorderlessEffect>().FirstOrDefault();
            if ((bool)newValue)
            {
                if (effect == null)
                    element.Effects.Add(new BorderlessEffect());
            }
            else if (effect != null)
            {
                element.Effects.Remove(effect);
            }
        }

        private class BorderlessEffect : RoutingEffect
        {
            public BorderlessEffect() : base("SharedCode.BorderlessButtonEffect")
            {
            }
        }
    }
}

using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.Utility.Localization
{
    /// <summary>
    /// XAML markup extension for localized text: {local:Translate Text=all_cancel} gives the
    /// string stored under that key. A key with no string gives the key itself.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return string.Empty;
            }
            return StringService.GetLocalizedString(Text) ?? Text;
        }
    }
}

using System.Collections.Generic;
using Core.DAL.DBModel;
using Core.Utility;
using Xamarin.Forms;

namespace Core.UI.Scene.ListUnifiedMixes
{
    /// <summary>
    /// One row of the unified mixes list: the mix, its plant and last update, and the check mark
    /// of the mix picked for a sensor.
    /// </summary>
    public class UnifiedMixListHelper
    {
        public UnifiedMixListHelper(ConcreteMix mix, bool isSelected, bool isEnabled)
        {
            Mix = mix;
            Title = mix.Name ?? "";
            Subtitle = new FormattedString();
            if (!string.IsNullOrEmpty(mix.Plant))
            {
                Subtitle.Spans.Add(new Span { Text = mix.Plant + "  ", ForegroundColor = Color.Black });
            }
            Subtitle.Spans.Add(new Span { Text = mix.LastUpdateString, ForegroundColor = Color.Gray });
            LeftImage = ResourceManager.GetIconOfMix(mix.MethodType != MethodType.None);
            IsSelected = isSelected;
            SelectedImage = isSelected ? ResourceManager.GetIconOfChecked() : null;
            IsEnabled = isEnabled;
        }

        public ConcreteMix Mix { get; }
        public string Title { get; }
        public FormattedString Subtitle { get; }
        public ImageSource LeftImage { get; }
        public ImageSource RightImage { get; } = null;
        public ImageSource SelectedImage { get; }
        public bool IsSelected { get; }
        public bool IsEnabled { get; }
    }

    /// <summary>
    /// The mixes of one producer, shown under the producer's name.
    /// </summary>
    public class UnifiedMixGroup : List<UnifiedMixListHelper>
    {
        public UnifiedMixGroup(string producer, IEnumerable<UnifiedMixListHelper> mixes) : base(mixes)
        {
            Producer = producer;
        }

        public string Producer { get; }
        public string Key => Producer;
    }
}

using System.Collections.Generic;
using System.Linq;
using Core.DAL.DBModel;
using Core.Utility;
using Xamarin.Forms;

namespace SharedCode.UI.Scene.ListProducerMixes
{
    /// <summary>
    /// One row of the producers' mixes: the mix with its plant and place.
    /// </summary>
    public class ProducerMixListHelper
    {
        public ProducerMixListHelper(ConcreteMix mix, Plant plant, bool isApproved)
        {
            Mix = mix;
            Title = mix.Name ?? "";
            var place = string.Join(", ", new[] { plant?.City, plant?.State, plant?.Country }.Where(p => !string.IsNullOrEmpty(p)));
            Subtitle = new FormattedString();
            Subtitle.Spans.Add(new Span { Text = plant?.Name ?? mix.Plant ?? "", ForegroundColor = Color.Black });
            if (!string.IsNullOrEmpty(place))
            {
                Subtitle.Spans.Add(new Span { Text = "  " + place, ForegroundColor = Color.Gray });
            }
            IsApproved = isApproved;
            LeftImage = ResourceManager.GetIconOfMix(mix.MethodType != MethodType.None);
            RightImage = isApproved ? ResourceManager.GetIconOfChecked() : ResourceManager.GetIconOf3dotMenu();
        }

        public ConcreteMix Mix { get; }

        public string Title { get; }

        public FormattedString Subtitle { get; }

        /// <summary>
        /// The company may already use this mix.
        /// </summary>
        public bool IsApproved { get; }

        public ImageSource LeftImage { get; }

        public ImageSource RightImage { get; }
    }

    /// <summary>
    /// The mixes of one producer, shown under the producer's name.
    /// </summary>
    public class ProducerMixGroup : List<ProducerMixListHelper>
    {
        public ProducerMixGroup(string producer)
        {
            Producer = producer;
        }

        public string Producer { get; }

        public string Key => Producer;
    }
}

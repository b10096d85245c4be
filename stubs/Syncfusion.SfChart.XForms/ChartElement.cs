// Stand-in for the Syncfusion SfChart control: base of the chart's bindable parts, handing the
// chart's BindingContext down to its parts so that XAML bindings on axes, series and strip lines work.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public abstract class ChartElement : BindableObject
    {
        /// <summary>The parts that take this part's BindingContext.</summary>
        protected virtual IEnumerable<BindableObject> ChartChildren => new BindableObject[0];

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var child in ChartChildren)
                if (child != null)
                    SetInheritedBindingContext(child, BindingContext);
        }

        internal void Adopt(BindableObject child)
        {
            if (child != null)
                SetInheritedBindingContext(child, BindingContext);
        }

        /// <summary>Adopts the items of a collection, now and whenever items are added.</summary>
        internal void AdoptItems(IEnumerable items)
        {
            if (items == null)
                return;
            foreach (var item in items)
                Adopt(item as BindableObject);
            if (items is INotifyCollectionChanged observable)
                observable.CollectionChanged += (s, e) =>
                {
                    if (e.NewItems != null)
                        foreach (var item in e.NewItems)
                            Adopt(item as BindableObject);
                };
        }

        internal static BindableProperty Property<TOwner, T>(string name, T defaultValue = default(T), BindingMode mode = BindingMode.OneWay, BindableProperty.BindingPropertyChangedDelegate changed = null)
        {
            return BindableProperty.Create(name, typeof(T), typeof(TOwner), defaultValue, mode, propertyChanged: changed);
        }
    }
}

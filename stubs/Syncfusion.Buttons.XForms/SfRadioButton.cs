// Stand-in for the Syncfusion SfRadioButton control: a check box that, once checked, unchecks the
// other radio buttons with the same GroupKey; a tap never unchecks it.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    /// <summary>Names a group of radio buttons that may sit anywhere on the page.</summary>
    public class SfRadioGroupKey
    {
        readonly List<WeakReference<SfRadioButton>> members = new List<WeakReference<SfRadioButton>>();

        internal void Add(SfRadioButton button) => members.Add(new WeakReference<SfRadioButton>(button));

        internal void Remove(SfRadioButton button) => members.RemoveAll(m => !m.TryGetTarget(out var b) || b == button);

        internal void UncheckOthers(SfRadioButton checkedButton)
        {
            foreach (var member in members.ToArray())
                if (member.TryGetTarget(out var button) && button != checkedButton && button.IsChecked == true)
                    button.IsChecked = false;
        }
    }

    public class SfRadioButton : SfCheckBox
    {
        public static readonly BindableProperty GroupKeyProperty = BindableProperty.Create(nameof(GroupKey), typeof(SfRadioGroupKey), typeof(SfRadioButton),
            propertyChanged: (b, o, n) =>
            {
                ((SfRadioGroupKey)o)?.Remove((SfRadioButton)b);
                ((SfRadioGroupKey)n)?.Add((SfRadioButton)b);
            });

        public SfRadioGroupKey GroupKey { get => (SfRadioGroupKey)GetValue(GroupKeyProperty); set => SetValue(GroupKeyProperty, value); }

        protected override void OnTapped(bool value)
        {
            if (value)
                IsChecked = true;
            else
                SyncBox();
        }

        protected override void OnIsCheckedChanged(bool? value)
        {
            base.OnIsCheckedChanged(value);
            if (value == true)
                GroupKey?.UncheckOthers(this);
        }
    }
}

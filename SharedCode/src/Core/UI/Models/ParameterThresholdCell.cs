/*
 * Shows a parameter threshold as one coloured subtitle line: the lower and upper temperature
 * limits, a temperature unit, then a second limit whose kind depends on the app type. Standard and
 * Classic apps show a strength limit with MPa or psi. Other app types show a lower humidity limit
 * with a percent sign.
 */
using System;
using Xamarin.Forms;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Services;

namespace Core.UI.Models
{
    public class ParameterThresholdCell : ImpEntityCellBase<ParameterThreshold>
    {
        public ParameterThresholdCell()
        {
                
        }

        public override void SetValues()
        {
            base.SetValues();
            Subtitle = new FormattedString();
            //25.5 - 30.5
            Subtitle.Spans.Add(new Span() { Text = DBEntity.LocalTempLimitLowerString, ForegroundColor = Color.FromHex("#2196F3")});
            Subtitle.Spans.Add(new Span() { Text = " - ", ForegroundColor = Color.Black });
            Subtitle.Spans.Add(new Span() { Text = DBEntity.LocalTempLimitUpperString, ForegroundColor = Color.Red });
            // The unit is added only when the upper limit is not the literal "n/a". The lower
            // limit is not checked, so "n/a - 30.5" still gets a unit.
            if (!"n/a".Equals(DBEntity.LocalTempLimitUpperString))
            {
                Subtitle.Spans.Add(new Span() { Text = AppSettingValues.GetUnit() == UnitType.Metric ? " " + StringService.GetLocalizedString("all_c_uppercase") : " " + StringService.GetLocalizedString("all_f_uppercase"), ForegroundColor = Color.Gray });
            }
            // Four spaces separate the temperature range from the second limit. The same app-type
            // test used below for the unit chooses which limit's text appears here.
            Subtitle.Spans.Add(new Span() { Text = "    " + (GlobalValues.App == AppType.Standard || GlobalValues.App == AppType.Classic ? DBEntity.LocalStrengthLimitString : DBEntity.HumidityLimitLowerString), ForegroundColor = Color.Gray });

            if (GlobalValues.App == AppType.Standard || GlobalValues.App == AppType.Classic)
            {
                if (!"n/a".Equals(DBEntity.LocalStrengthLimitString))
                {
                    Subtitle.Spans.Add(new Span() { Text = AppSettingValues.GetUnit() == UnitType.Metric ? " " + StringService.GetLocalizedString("all_mpa_uppercase") : " " + StringService.GetLocalizedString("all_psi_uppercase"), ForegroundColor = Color.Gray });
                }
            }
            else
            {
                if (!"n/a".Equals(DBEntity.HumidityLimitLowerString))
                {
                    Subtitle.Spans.Add(new Span() { Text = " %", ForegroundColor = Color.Gray});
                }
            }

            LeftImage = ResourceManager.GetIconOfThreshold();
            RightImage = ResourceManager.GetIconOf3dotMenu();
            AspectRatio = Aspect.AspectFill;
        }


    }
}

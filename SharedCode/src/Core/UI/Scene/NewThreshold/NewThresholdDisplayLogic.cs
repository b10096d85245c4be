/*
 * Presenter contract for the threshold form. It holds bound fields and fills the form; that
 * argument is optional and defaults to null. It shows expected strength and target percent as
 * strings. Five read-only commands cover temperature updates, temperature and strength check
 * changes, and the two target calculations. Loaders supply initial temperature, strength and
 * gradient threshold values.
 */
using SharedCode.UI.Models;
using Xamarin.Forms;

namespace Core.UI.Scene.NewThreshold
{
    public interface NewThresholdDisplayLogic : IPresenter
    {
        ThresholdFormFields ThresholdFormFields { get; set; }

        void DisplayThresholdInForm(ThresholdFormFields formFields = null);

        void DisplayExpectedStrength(string expectedStrength);

        void DisplayTargetStrengthPercent(string targetStrengthPercent);

        Command UpdateTemperatureCommand { get; }

        Command TemperatureCheckChanged { get; }

        Command StrengthCheckChanged { get; }

        Command CalculateTargetStrengthCommand { get; }

        Command CalculateTargetPercentageCommand { get; }

        void LoadTemperatureInitialValues();

        void LoadStrengthInitialValues();

        void LoadGradientThresholdInitialValues();
    }
}

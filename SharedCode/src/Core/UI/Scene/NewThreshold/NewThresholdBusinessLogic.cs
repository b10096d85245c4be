/*
 * Interactor contract for the threshold form. Its presenter and router are set-only, so they can
 * be assigned through this interface but not read back. It also covers load, save, a demo and
 * read-only check, asynchronous cancel, converting hours to days as a double, and the
 * expected-strength and target-percentage calculations. Three toggles each take a selected flag,
 * for temperature, gradient and strength values.
 */
using Core.DAL.DBModel;
using SharedCode.UI.Models;
using System.Threading.Tasks;

namespace Core.UI.Scene.NewThreshold
{
    public interface NewThresholdBusinessLogic : IDetailInteractor
    {
        NewThresholdDisplayLogic Presenter { set; }

        NewThresholdRoutingLogic Router { set; }

        void LoadThreshold();

        void Save();

        void CheckDemoAndReadyOnly();

        Task CancelAsync();

        double ConvertHoursToDays();

        void CalculateExpectedStrength();

        void CalculateTargetPercentage();

        void UpdateTemperatureValues(bool isSelected);

        void UpdateGradientValues(bool isSelected);

        void UpdateStrengthValues(bool isSelected);
    }
}

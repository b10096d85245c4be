using System.Collections.ObjectModel;
using System.Linq;
using Core.DAL.DBModel;
using Core.Utility;
using Core.Utility.Custom;

namespace SharedCode.UI.Scene.NewGradient
{
    /// <summary>
    /// The gradient form: name, gradient threshold and the sensors compared. The same object
    /// travels through the sensor selection and back.
    /// </summary>
    public class GradientFormFields : ObservableObject
    {
        private string _name;
        private ParameterThreshold _threshold;
        private ObservableCollection<Sensor> _gradientSensors = new ObservableCollection<Sensor>();
        private string _selectedSensorsString;

        public GradientFormFields()
        {
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// The gradient threshold; its name is shown in the form.
        /// </summary>
        public ParameterThreshold Threshold
        {
            get => _threshold;
            set
            {
                SetProperty(ref _threshold, value);
                OnPropertyChanged(nameof(ThresholdName));
            }
        }

        public string ThresholdName => Threshold?.Name;

        public ObservableCollection<Sensor> GradientSensors
        {
            get => _gradientSensors;
            set
            {
                SetProperty(ref _gradientSensors, value ?? new ObservableCollection<Sensor>());
                UpdateSelectedSensorsString();
            }
        }

        /// <summary>
        /// "Select sensors" while none is picked, otherwise the picked sensors' names.
        /// </summary>
        public string SelectedSensorsString
        {
            get => _selectedSensorsString;
            set => SetProperty(ref _selectedSensorsString, value);
        }

        public void UpdateSelectedSensorsString()
        {
            var sensors = GradientSensors?.Where(s => s != null && !s.IsDeleted).ToList();
            SelectedSensorsString = sensors == null || sensors.Count == 0
                ? StringService.GetLocalizedString("select_sensors_text")
                : string.Join(", ", sensors.Select(s => s.Name));
        }
    }
}

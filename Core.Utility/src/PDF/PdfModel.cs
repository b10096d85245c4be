/*
 * Holds what PdfGenerator draws: the title, description rows, test results, optional image streams
 * and the app name shown in the footer link.
 */
using System.Collections.Generic;
using System.IO;

namespace Core.Utility.PDF
{
    public class PdfModel
    {
        public string Title { get; set; }
        public Dictionary<string, string> Description { get; set; }
        /// <summary>
        /// Each list needs at least one value; a second value is shown only when IsSmartRock3Sensor
        /// is set.
        /// </summary>
        public Dictionary<string, List<string>> TestResult { get; set; }
        /// <summary>
        /// When true, Description must include the temperature_type_cable and temperature_type_body
        /// keys.
        /// </summary>
        public bool IsSmartRock3Sensor { get; set; }
        public Stream ProfileImageStream { get; set; }
        public Stream TemperatureImageStream { get; set; }
        public Stream TemperatureHumidityImageStream { get; set; }
        public Stream MaturityImageStream { get; set; }
        public Stream StrengthImageStream { get; set; }
        public string AppName { get; set; }
        public PdfModel()
        {

        }
    }
}

/*
 * Builds a PDF report for one sensor and returns the path of the written file, or null if the
 * sensor calculation yields nothing. It runs the sensor calculation first. It then sets up a
 * temperature graph model, plus maturity and strength graph models when the result has both
 * values. Those models are rendered to chart image streams. Next it gathers localized description
 * entries and max/min/maturity/strength test rows. Finally it packs everything into a `PdfModel`
 * for `PdfGenerator.GeneratePDFAsync`. A default profile picture is loaded from an embedded
 * resource when the sensor has no image.
 */
using Core.UI.Models;
using Core.UI.SyncTasks;
using Core.UI.ViewModels;
using Core.UI.ViewModels.SensorDataPageViewModels;
using Core.Utility;
using Core.Utility.Chart;
using Core.Utility.PDF;
using Core.Utility.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Core.UI.Utility
{
    /// <summary>
    /// Holds no fields, so each call works only on the sensor passed in and on app-wide settings
    /// and services.
    /// </summary>
    public static class GTPdfGenerator
    {
        /// <summary>
        /// Call order matters: the calculation must finish before the graph models are built, and
        /// each model's properties are assigned before its `OnDataSet` runs. The chart streams and
        /// strings built here are handed to the PDF model at the end.
        /// </summary>
        public static async Task<string> GeneratePDFAndGetFilePath(DAL.DBModel.Sensor selectSensor)
        {
            // Current data
            var isNeedCalcHumi = false;
            // Humidity is only calculated when the sensor holds humidity readings.
            if (selectSensor.HumiditiesData.Count > 0)
            {
                isNeedCalcHumi = true;
            }
            // `ConfigureAwait(true)` resumes on the captured context, so the chart and `Device`
            // work below continues there.
            var sensorTaskRes = await SensorCalculationTaskManager.ExecuteCalculation(selectSensor.UUID, isNeedCalcHumi).ConfigureAwait(true);
            // A missing calculation result ends the report early, and the caller receives null
            // instead of a path.
            if (sensorTaskRes == null)
                return null;

            // Create Graph View Model
            var sensorGraphViewModel = new SensorGraphViewModel(selectSensor, ChartType.Temperature);
            // Both extra models stay null unless the result carries both `Strength` and
            // `Maturity`; later blocks test them for null.
            SensorGraphViewModel sensorGraphViewModelM = null;
            SensorGraphViewModel sensorGraphViewModelS = null;
            if (sensorTaskRes.Strength.HasValue && sensorTaskRes.Maturity.HasValue)
            {
                sensorGraphViewModelM = new SensorGraphViewModel(selectSensor, ChartType.Maturity);
                sensorGraphViewModelS = new SensorGraphViewModel(selectSensor, ChartType.Strength);
            }
            // The temperature model needs no extra inputs, so its data is set right after
            // construction.
            sensorGraphViewModel.OnDataSet();

            if (sensorGraphViewModelM != null)
            {
                // Maturity and the Y-axis title are assigned before the float points and pouring
                // index, and `OnDataSet` runs last.
                sensorGraphViewModelM.Maturity = sensorTaskRes.Maturity;

                // Y轴标题换行处理
                var yAxisTitleMaturity = sensorGraphViewModelM.YAxisTitleMaturity;
                // On iOS only, a newline plus six spaces is inserted before the localized
                // "thousand" word. If that word starts at index 12, the title is split there and
                // the word begins an indented second line.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var charIndex = yAxisTitleMaturity.IndexOf(StringService.GetLocalizedString("sensorgraphview_thousand"), 0, StringComparison.CurrentCulture);
                    // `charIndex > 0` skips both "not found" (-1) and a title that starts with the
                    // word (0).
                    if (charIndex > 0)
                        yAxisTitleMaturity = yAxisTitleMaturity.Insert(charIndex, Environment.NewLine + "      ");
                }

                sensorGraphViewModelM.YAxisTitleMain = yAxisTitleMaturity;
                sensorGraphViewModelM.MainFloatPoints = sensorTaskRes.DataMaturity;
                sensorGraphViewModelM.SecondaryFloatPoints = sensorTaskRes.DataBodyTempMaturity;
                sensorGraphViewModelM.IndexPourtingAt = sensorTaskRes.IndexPourtingAt;
                sensorGraphViewModelM.OnDataSet();
            }

            if (sensorGraphViewModelS != null)
            {
                sensorGraphViewModelS.Strength = sensorTaskRes.Strength;

                var yAxisTitleStrength = sensorGraphViewModelS.YAxisTitleStrength;
                // Unlike the maturity branch, the index is computed on every platform, because the
                // threshold block below also reads it.
                var charIndexS = yAxisTitleStrength.IndexOf(StringService.GetLocalizedString("sensorgraphview_thousand"), 0, StringComparison.CurrentCulture);
                if (Device.RuntimePlatform == Device.iOS && charIndexS > 0)
                    yAxisTitleStrength = yAxisTitleStrength.Insert(charIndexS, Environment.NewLine + "      ");

                //Strength Suitable Strength Set
                sensorGraphViewModelS.YAxisTitleMain = yAxisTitleStrength;
                sensorGraphViewModelS.MainFloatPoints = sensorTaskRes.DataStrength;
                sensorGraphViewModelS.SecondaryFloatPoints = sensorTaskRes.DataBodyTempStrength;
                sensorGraphViewModelS.IndexPourtingAt = sensorTaskRes.IndexPourtingAt;

                // `OnDataSet` runs before the threshold values are set, so the threshold
                // assignments below come after it.
                sensorGraphViewModelS.OnDataSet();

                //threshold logic below

                if (AppSettingValues.GetUnit() == UnitType.Metric && selectSensor.Threshold != null)
                {
                    // Metric threshold is the limit times the target percent over 100; a limit of
                    // 30 and a percent of 70 give 21.
                    sensorGraphViewModelS.ThresholdLowerValueMain = (selectSensor.Threshold.LocalStrengthLimit * selectSensor.Threshold.TargetStrengthPercent) / 100;
                    sensorGraphViewModelS.HorizontalStripLineWidthMain = 0.01;
                }

                // This runs after the metric block and overwrites its value whenever the title
                // holds the "thousand" word. It divides a further 1000 in float, so 5000 × 70 /
                // 100 / 1000 gives 3.5, matching an axis shown in thousands.
                if (charIndexS > 0 && selectSensor.Threshold != null)
                {
                    sensorGraphViewModelS.ThresholdLowerValueMain = (selectSensor.Threshold.LocalStrengthLimit * selectSensor.Threshold.TargetStrengthPercent) / 100 / 1000f;
                    sensorGraphViewModelS.HorizontalStripLineWidthMain = 0.01;
                }

            }

            // Section and project may be null; the description entries below then show "-".
            var section = selectSensor?.Section;
            var project = section?.Project;

            // Image size
            double imageWidth = 300;
            // The temperature chart is 300 wide by 742 high; the maturity and strength charts
            // below use 300 by 459.
            double imageHeight = 742;

            // Create Chart Image
            Stream strTemperatureImageData = null;
            // If chart generation returns null, the stream stays null and the PDF model receives
            // null for that image.
            var chartTemperature = ChartGenerator.GenerateChart(imageWidth, imageHeight, sensorGraphViewModel);
            if (chartTemperature != null)
            {
                // On iOS the strip lines are updated on the chart before it is turned into a
                // stream.
                if (Device.RuntimePlatform == Device.iOS)
                    ServiceLocator.GetService<IChartService>().UpdateStripLines(chartTemperature);
                strTemperatureImageData = chartTemperature.GetStream();
            }

            Stream strMaturityImageData = null;
            Stream strStrengthImageData = null;

            // Temp/Maturity/Strength Calculation
            if (sensorTaskRes.Strength.HasValue && sensorTaskRes.Maturity.HasValue)
            {
                imageWidth = 300;
                imageHeight = 459;
                // The maturity chart needs a selected mix and a pouring index on the maturity
                // model.
                if (sensorGraphViewModelM.SelectedMix != null && sensorGraphViewModelM.IndexPourtingAt != null)
                {
                    var chartMaturity = ChartGenerator.GenerateChart(imageWidth, imageHeight, sensorGraphViewModelM);
                    if (chartMaturity != null)
                    {
                        if (Device.RuntimePlatform == Device.iOS)
                            ServiceLocator.GetService<IChartService>().UpdateStripLines(chartMaturity);
                        strMaturityImageData = chartMaturity.GetStream();
                    }
                }

                imageWidth = 300;
                imageHeight = 459; 
                if (sensorGraphViewModelM.SelectedMix != null && sensorGraphViewModelM.IndexPourtingAt != null)
                {

                    // The strength chart is rendered from the strength model at the same 300 by
                    // 459 size.
                    var chartStrength = ChartGenerator.GenerateChart(imageWidth, imageHeight, sensorGraphViewModelS);
                    if (chartStrength != null)
                    {
                        if (Device.RuntimePlatform == Device.iOS)
                            ServiceLocator.GetService<IChartService>().UpdateStripLines(chartStrength);
                        strStrengthImageData = chartStrength.GetStream();
                    }
                }
            }

            //Process Concrete Mix
            var concreteMix = selectSensor.Mix?.ToLocalConcreteMix();

            // The units start empty. `maturityUnit` stays empty for the corpus app, which skips
            // the mix block.
            var tempertureUnit = "";
            var maturityUnit = "";
            var strengthUnit = "";

            if (AppSettingValues.GetUnit() == UnitType.Metric)
            {
                tempertureUnit = " " + StringService.GetLocalizedString("all_c_uppercase");
                strengthUnit = " " + StringService.GetLocalizedString("all_mpa_uppercase");
            }
            else
            {
                tempertureUnit = " " + StringService.GetLocalizedString("all_f_uppercase");
                strengthUnit = " " + StringService.GetLocalizedString("all_psi_uppercase");
            }

            // Keys are localized labels, except the two raw body and cable keys. A duplicate key
            // here or in a later `Add` would throw `ArgumentException`.
            var pdfDescription = new Dictionary<string, string>
            {
                {   StringService.GetLocalizedString("pdf_project_name") ,  project?.Name == null ? "-" : project.Name},
                {   StringService.GetLocalizedString("pdf_section_name"), section?.Name == null? "-" : section.Name},
                {   StringService.GetLocalizedString("pdf_sensor_name"), selectSensor?.Name == null? "-" : selectSensor.Name},
                {   StringService.GetLocalizedString("pdf_location"), string.IsNullOrEmpty(project?.LocationAddress) ? "-":project.LocationAddress},
                {   StringService.GetLocalizedString("pdf_tagged_by"), selectSensor?.CreatedBy == null? "-" : selectSensor.CreatedBy},
                {   StringService.GetLocalizedString("pdf_pouring_time"), selectSensor?.LocalPouringTimeString == null? "-" : selectSensor.LocalPouringTimeString},

                {   "temperature_type_body"    , selectSensor?.BodyLabel == null? "-" : selectSensor.BodyLabel},
                {   "temperature_type_cable"   , selectSensor?.CableLabel == null? "-" : selectSensor.CableLabel}
            };

            // The corpus app gets no mix, method, coefficient or maturity-unit entries.
            if (!GlobalValues.App.Equals(AppType.corpus))
            {
                if (concreteMix != null)
                {
                    pdfDescription.Add(StringService.GetLocalizedString("pdf_mix_id"), concreteMix?.Name == null ? "-" : concreteMix.Name);
                    pdfDescription.Add(StringService.GetLocalizedString("pdf_method"), concreteMix?.MethodName == null ? "-" : concreteMix.MethodName);
                    if (concreteMix.MethodType == Core.DAL.DBModel.MethodType.TTF)
                    {
                        // `DatumString` is parsed with the current culture and reformatted with
                        // the UI culture. A value of "10" becomes "10" followed by a space and the
                        // localized temperature unit.
                        pdfDescription.Add(StringService.GetLocalizedString("pdf_datum"), concreteMix?.DatumString != null ? float.Parse(concreteMix?.DatumString).ToString(CultureInfo.CurrentUICulture).ToString() + tempertureUnit : "-");
                    }
                    else
                    {
                        pdfDescription.Add(StringService.GetLocalizedString("pdf_ts"), concreteMix?.TString != null ? float.Parse(concreteMix?.TString).ToString(CultureInfo.CurrentUICulture).ToString() + tempertureUnit : "-");
                        // Q is written as-is with its localized unit; for a null mix value the
                        // text before the unit is empty.
                        pdfDescription.Add(StringService.GetLocalizedString("pdf_q"), (concreteMix?.Q).ToString() + StringService.GetLocalizedString("pdf_q_unit"));
                    }

                    // The A and B coefficients are shown with two decimals, so "0.5" becomes
                    // "0.50"; a missing string shows "-".
                    var b = concreteMix?.BString != null ? float.Parse(concreteMix?.BString).ToString("0.00", CultureInfo.CurrentUICulture).ToString() : "-";

                    var a = concreteMix?.AString != null ? float.Parse(concreteMix?.AString).ToString("0.00", CultureInfo.CurrentUICulture).ToString() : "-";
                    // Both coefficients share one entry, with A first and B after two spaces.
                    pdfDescription.Add(StringService.GetLocalizedString("pdf_calibration_coefficient"), StringService.GetLocalizedString("pdf_calibration_coefficient_a") + a +
                    "  " + StringService.GetLocalizedString("pdf_calibration_coefficient_b") + b);
                    
                    // TTF mixes use a temperature-based maturity unit in the chosen unit system,
                    // and other methods use days.
                    if (concreteMix.MethodType == Core.DAL.DBModel.MethodType.TTF)
                    {
                        if (AppSettingValues.GetUnit() == UnitType.Metric)
                        {
                            maturityUnit = " " + StringService.GetLocalizedString("pdf_maturity_unit_c");
                        }
                        else
                        {
                            maturityUnit = " " + StringService.GetLocalizedString("pdf_maturity_unit_f");
                        }
                    }
                    else
                    {
                        maturityUnit = " " + StringService.GetLocalizedString("pdf_maturity_days");
                    }
                }
                else
                {
                    // Without a mix, maturity is labelled with the temperature-based unit, and the
                    // mix ID and method show "-".
                    if (AppSettingValues.GetUnit() == UnitType.Metric)
                    {
                        maturityUnit = " " + StringService.GetLocalizedString("pdf_maturity_unit_c");
                    }
                    else
                    {
                        maturityUnit = " " + StringService.GetLocalizedString("pdf_maturity_unit_f");
                    }
                    pdfDescription.Add(StringService.GetLocalizedString("pdf_mix_id"), "-");
                    pdfDescription.Add(StringService.GetLocalizedString("pdf_method"), "-");
                }
            }

            // Comments are added after all mix entries.
            pdfDescription.Add(StringService.GetLocalizedString("pdf_comments"), selectSensor?.Comment == null? "-" : selectSensor.Comment);

            // The stored maximum is preferred unless it is null or "-". Otherwise the largest
            // local reading is used with one decimal, so 23.46 becomes "23.5"; with no readings
            // the value is "-".
            var maxTemp = selectSensor.MaximumTemperature != null &&
                          !selectSensor.MaximumTemperature.Equals("-") ?
                          selectSensor.LocalMaximumTemperatureString + tempertureUnit :
                          selectSensor.LocalTemperaturesData != null &&
                          selectSensor.LocalTemperaturesData.Count > 0 ?
                          selectSensor.LocalTemperaturesData.Max().ToString("F1") + tempertureUnit :
                          "-";

            // Same fallback order as the maximum, using the stored minimum and then the smallest
            // local reading.
            var minTemp = selectSensor.MinimumTemperature != null &&
                          !selectSensor.MinimumTemperature.Equals("-") ?
                          selectSensor.LocalMinimumTemperatureString + tempertureUnit :
                          selectSensor.LocalTemperaturesData != null &&
                          selectSensor.LocalTemperaturesData.Count > 0 ?
                          selectSensor.LocalTemperaturesData.Min().ToString("F1") + tempertureUnit :
                          "-";

            // Humidity follows the same order: the stored value unless null or "-", then the local
            // readings to one decimal, then "-".
            var maxHumi = selectSensor.MaximumHumidity != null &&
                          !selectSensor.MaximumHumidity.Equals("-") ?
                          selectSensor.LocalMaximumHumidityString + tempertureUnit :
                          selectSensor.LocalHumiditiesData != null &&
                          selectSensor.LocalHumiditiesData.Count > 0 ?
                          selectSensor.LocalHumiditiesData.Max().ToString("F1") + tempertureUnit :
                          "-";

            var minHumi = selectSensor.MinimumHumidity != null &&
                          !selectSensor.MinimumHumidity.Equals("-") ?
                          selectSensor.LocalMinimumHumidityString + tempertureUnit :
                          selectSensor.LocalHumiditiesData != null &&
                          selectSensor.LocalHumiditiesData.Count > 0 ?
                          selectSensor.LocalHumiditiesData.Min().ToString("F1") + tempertureUnit :
                          "-";

            // Each result row lists the temperature value first and the humidity value second.
            var temperatureAndHumidityTestResult = new List<string> { maxTemp, maxHumi };
            var temperatureAndHumidityMinTestResult = new List<string> { minTemp, minHumi };

            var testResult = new Dictionary<string, List<string>>
            {
                { StringService.GetLocalizedString("pdf_max_temperature"), temperatureAndHumidityTestResult},
                { StringService.GetLocalizedString("pdf_min_temperature"), temperatureAndHumidityMinTestResult}
            };

            // Maturity and strength rows are added only when both calculated values exist. Each
            // row pairs the main value with the body-temperature value.
            if (sensorTaskRes.Strength.HasValue && sensorTaskRes.Maturity.HasValue)
            {
                // A unit is appended only when the value is not "-", so an empty reading stays a
                // bare "-".
                var temp = selectSensor == null ? "-" : !selectSensor.LocalMaturityString.Equals("-") ? selectSensor?.LocalMaturityString + maturityUnit : selectSensor?.LocalMaturityString;
                var st = selectSensor == null ? "-" : !selectSensor.LocalStrengthString.Equals("-") ? selectSensor?.LocalStrengthString + strengthUnit : selectSensor?.LocalStrengthString;
                var temp1 = selectSensor == null ? "-" : !selectSensor.LocalBodyTempMaturityString.Equals("-") ? selectSensor?.LocalBodyTempMaturityString + maturityUnit : selectSensor?.LocalBodyTempMaturityString;
                var st1 = selectSensor == null ? "-" : !selectSensor.LocalBodyTempStrengthString.Equals("-") ? selectSensor?.LocalBodyTempStrengthString + strengthUnit : selectSensor?.LocalBodyTempStrengthString;

                var maturityTestResult = new List<string> { temp, temp1 };
                testResult.Add(StringService.GetLocalizedString("pdf_maturity"), maturityTestResult);
                var strengthTestResult = new List<string> { st, st1 };
                testResult.Add(StringService.GetLocalizedString("pdf_strength"), strengthTestResult);
            }


            // Profile image
            var exportName = selectSensor.Name;
            var pdfModel = new PdfModel
            {
                Title = StringService.GetLocalizedString("pdf_report_title"),
                AppName = "SmartRock™",
                ProfileImageStream = await selectSensor.GetImageStream() == null ?
                    GenerateDefaultProfileImageStreamAsync() :
                    await selectSensor.GetImageStream(),
                Description = pdfDescription,
                TemperatureImageStream = strTemperatureImageData,
                MaturityImageStream = strMaturityImageData,
                StrengthImageStream = strStrengthImageData,
                TestResult = testResult,
                IsSmartRock3Sensor = selectSensor.HumiditiesData != null && selectSensor.HumiditiesData.Count > 0
            };

            // File path
            var filePath = await PdfGenerator.GeneratePDFAsync(exportName, pdfModel);

            return filePath;
        }

        /// <summary>
        /// Runs synchronously. It copies an embedded image resource from this class's assembly into
        /// a new `MemoryStream`, and returns null when the resource is not found.
        /// </summary>
        public static Stream GenerateDefaultProfileImageStreamAsync()
        {
            var streamResourcePath = "SmartRock.Resources.reportfiller.jpg";
            Assembly assembly = IntrospectionExtensions.GetTypeInfo(typeof(GTPdfGenerator)).Assembly;

            // The memory stream is created before the lookup, but on a missing resource null is
            // returned instead.
            MemoryStream ms = new MemoryStream();
            using (Stream stream = assembly.GetManifestResourceStream(streamResourcePath))
            {
                if (stream == null)
                {
                    return null;
                }
                // The buffer is sized to the resource length. Reading continues until `Read`
                // returns 0, so a short read still gets copied in pieces.
                byte[] buffer = new byte[stream.Length];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
            }
            // After the writes, the stream's position sits at its end, so a consumer reading from
            // the start has to seek to zero first.
            return ms;
        }
    }
}

/*
 * Builds a CSV export for one sensor. GenerateCSVAndGetFilePath fills a single CSVModel in a fixed
 * order and hands it to CSVGenerator, returning that task's file path. Descriptions come first as
 * label/value pairs: project, section, sensor and unit, then mix and calibration details, record
 * and pouring times, strength and maturity summaries, and the local time zone. A header line and
 * one data row per temperature sample follow, then two footer lines with app, device and sensor
 * details. Four inputs set which columns the header and rows contain, and both builders must
 * agree: the pour index, the mix, the second data series and the without-calibration flag.
 */
using Core.DAL.DBModel;
using Core.UI.Models;
using Core.Utility;
using Core.Utility.CSV;
using Core.Utility.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Core.UI.Utility
{
    /// <summary>
    /// Holds only static members and keeps no state, so each export works entirely on the CSVModel
    /// passed between the Populate methods.
    /// </summary>
    public class GTCSVGenerator
    {
        public GTCSVGenerator()
        {
        }

        /// <summary>
        /// Generates the CSV and gets file path.
        /// </summary>
        /// <returns>The CSV and get file path.</returns>
        /// <param name="selectSensor">Select sensor.</param>
        public static Task<string> GenerateCSVAndGetFilePath(Sensor selectSensor)
        {
            // One model collects every part of the export; each Populate step below writes to its
            // own part of it.
            var csvModel = new CSVModel();

            // The title key depends on the running app type, so the same generator serves both app
            // builds.
            if (GlobalValues.App.Equals(AppType.Evravel))
            {
                csvModel.Title = StringService.GetLocalizedString("csv_evraveltitle");
            }
            else
            {
                csvModel.Title = StringService.GetLocalizedString("csv_title");
            }

            // This call must come first because it replaces csvModel.Descriptions with a new list,
            // which would discard any description added earlier.
            PopulateBasicDescriptions(csvModel, selectSensor);

            // The conversion is skipped when the sensor has no mix, leaving selectedMix null, and
            // the mix-dependent steps below are then left out.
            var selectedMix = selectSensor.Mix?.ToLocalConcreteMix();
            if (selectedMix != null)
            {
                PopulateMixDescriptions(csvModel, selectSensor, selectedMix);
            }

            // Record and pouring times are added whether or not a mix exists, so they always sit
            // between the mix details and the strength/maturity summary.
            PopulateTimeBasedDescriptions(csvModel, selectSensor);

            // The strength and maturity summary rows are only added when a mix is present.
            if (selectedMix != null)
            {
                PopulateMaturityStrengthValues(csvModel, selectSensor, selectedMix);
            }

            // A zone that supports daylight saving reports its daylight name at any time of year.
            // The offset is taken for the current moment, so a two-hour offset prints as 02:00:00
            // after the name.
            var timeZoneName = TimeZoneInfo.Local.SupportsDaylightSavingTime ? TimeZoneInfo.Local.DaylightName: TimeZoneInfo.Local.StandardName;
            csvModel.AddDescription(StringService.GetLocalizedString("csv_time_locale"), timeZoneName + " " + TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).ToString());

            // selectedMix may be null here; the table header then leaves out the maturity and
            // strength columns.
            PopulateTemperatureTable(csvModel, selectSensor, selectedMix);
            PopulateFooters(csvModel, selectSensor);

            // The sensor name and the filled model are passed on together, and the returned task
            // completes with the written file's path.
            return CSVGenerator.GetCSVFileAsyncAndFilePath(selectSensor.Name, csvModel);
        }

        /// <summary>
        /// Populates the basic descriptions.
        /// </summary>
        /// <param name="selectSensor">Select sensor.</param>
        public static void PopulateBasicDescriptions(CSVModel csvModel, Sensor selectSensor)
        {
            // Null-conditional access lets a sensor without a section, or a section without a
            // project, still export; each missing name is written as "-".
            var selectedSection = selectSensor?.Section;
            var selectedProject = selectedSection?.Project;

            // A new list is created here, so this must be the first method to add descriptions.
            csvModel.Descriptions = new List<CSVDescriptions>();
            csvModel.AddDescription(StringService.GetLocalizedString("csv_project_name"), selectedProject?.Name == null ? "-" : selectedProject.Name);
            csvModel.AddDescription(StringService.GetLocalizedString("csv_section_name"), selectedSection?.Name == null ? "-" : selectedSection.Name);
            csvModel.AddDescription(StringService.GetLocalizedString("csv_sensor_name"), selectSensor?.Name == null ? "-" : selectSensor.Name);
            // The unit row records which unit system the later values and column titles use, taken
            // from the current app setting.
            csvModel.AddDescription(StringService.GetLocalizedString("all_units"), AppSettingValues.GetUnit().ToString());
        }

        /// <summary>
        /// Populates the mix descriptions.
        /// </summary>
        /// <param name="csvModel">Csv model.</param>
        /// <param name="selectSensor">Select sensor.</param>
        /// <param name="selectedMix">Selected mix.</param>
        public static void PopulateMixDescriptions(CSVModel csvModel, Sensor selectSensor, LocalConcreteMix selectedMix)
        {
            // Mix name and method name are written before the company check, so they appear even
            // when the coefficients are withheld.
            csvModel.AddDescription(StringService.GetLocalizedString("csv_mix_name"), selectedMix?.Name == null ? "-" : selectedMix.Name);
            csvModel.AddDescription(StringService.GetLocalizedString("csv_method_name"), selectedMix?.MethodName == null ? "-" : selectedMix.MethodName);

            // When the sensor's project belongs to a different company than the mix, only a
            // request line with an empty value is added and the method returns, hiding the
            // coefficients. A missing section or project gives null, which differs from any
            // non-null mix company and so takes this branch.
            if (selectSensor?.Section?.Project?.CompanyUUID != selectedMix.CompanyUUID)
            {
                csvModel.AddDescription(StringService.GetLocalizedString("csv_mixes_request"), string.Empty);
                return;
            }

            // The coefficient strings are parsed with the current culture, then written with two
            // decimals in invariant format; for example "1.5" becomes "1.50". A null string is
            // written as "-".
            var bstr = selectedMix?.BString == null ? "-" : float.Parse(selectedMix?.BString).ToString("0.00", CultureInfo.InvariantCulture).ToString();
            var astr = selectedMix?.AString == null ? "-" : float.Parse(selectedMix?.AString).ToString("0.00", CultureInfo.InvariantCulture).ToString();
            // A comes before B in the value, and the two are joined with a comma.
            csvModel.AddDescription(StringService.GetLocalizedString("csv_calibration_coefficient"), astr + "," + bstr);

            // TTF mixes report a datum value. Every other method type reports a T value and a Q
            // value instead. The label key follows the unit setting in both cases.
            if (selectedMix.MethodType == MethodType.TTF)
            {
                if (AppSettingValues.GetUnit() == UnitType.Metric)
                {
                    // The datum is printed with the default invariant float format, so "-10" stays
                    // "-10" and "-10.50" becomes "-10.5".
                    csvModel.AddDescription(StringService.GetLocalizedString("csv_datum_metric"), selectedMix?.DatumString == null ? "-" : float.Parse(selectedMix?.DatumString).ToString(CultureInfo.InvariantCulture).ToString());
                }
                else
                {
                    csvModel.AddDescription(StringService.GetLocalizedString("csv_datum_imperial"), selectedMix?.DatumString == null ? "-" : float.Parse(selectedMix?.DatumString).ToString(CultureInfo.InvariantCulture).ToString());
                }
            }
            else
            {
                if (AppSettingValues.GetUnit() == UnitType.Metric)
                {
                    csvModel.AddDescription(StringService.GetLocalizedString("csv_ts_metric"), selectedMix?.TString == null ? "-" : float.Parse(selectedMix?.TString).ToString(CultureInfo.InvariantCulture).ToString());
                }
                else
                {
                    csvModel.AddDescription(StringService.GetLocalizedString("csv_ts_imperial"), selectedMix?.TString == null ? "-" : float.Parse(selectedMix?.TString).ToString(CultureInfo.InvariantCulture).ToString());
                }
                // Q is appended directly to the localized unit text, with no separator and no
                // formatting.
                csvModel.AddDescription(StringService.GetLocalizedString("csv_q"), selectedMix?.Q + StringService.GetLocalizedString("pdf_q_unit"));
            }
        }

        /// <summary>
        /// Populates the time based descriptions.
        /// </summary>
        /// <param name="csvModel">Csv model.</param>
        /// <param name="selectSensor">Select sensor.</param>
        public static void PopulateTimeBasedDescriptions(CSVModel csvModel, Sensor selectSensor)
        {
            // Both times are written as date and time joined by a comma. The invariant "d" and "t"
            // formats give month/day/year and a 24-hour hour:minute.
            var recordTime = selectSensor.LocalStartTime;
            csvModel.AddDescription(StringService.GetLocalizedString("csv_record_time"), recordTime.ToString("d", CultureInfo.InvariantCulture) + "," + recordTime.ToString("t", CultureInfo.InvariantCulture));

            var pouringTime = selectSensor.LocalPouringTime;
            // DateTime.MinValue marks a sensor with no pouring time, and that case is written as
            // "-".
            if (pouringTime.Equals(DateTime.MinValue))
            {
                csvModel.AddDescription(StringService.GetLocalizedString("csv_pouring_time"), "-");
            }
            else
            {
                csvModel.AddDescription(StringService.GetLocalizedString("csv_pouring_time"), pouringTime.ToString("d", CultureInfo.InvariantCulture) + "," + pouringTime.ToString("t", CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Populates the maturity and strength.
        /// </summary>
        /// <param name="csvModel">Csv model.</param>
        /// <param name="selectSensor">Select sensor.</param>
        /// <param name="selectedMix">Selected mix.</param>
        public static void PopulateMaturityStrengthValues(CSVModel csvModel, Sensor selectSensor, LocalConcreteMix selectedMix)
        {
            // Several of these locals are only filled in some branches; each branch writes its own
            // pair directly with AddDescription.
            string combineMulTempStrength = "";
            string strengthHeader = "";
            string maturityHeader = "";
            string maturity = "";
            string bodyStrengthHeader = "";
            string bodyMaturityHeader = "";
            string bodyMaturity = "";
            string soleStrengthHeader = "";
            string soleStrengthTitle = "";
            string soleMaturityHeader = "";
            string soleMaturityTitle = "";
            string soleMaturity = "";
            // A non-empty LocalBodyTempMaturityData switches every summary below to paired rows.
            // Each pair is a cable row titled with CableLabel and a body row titled with
            // BodyLabel. Otherwise a single untitled-prefix row is written.
            int count = 0;
            if (selectSensor.LocalBodyTempMaturityData != null && selectSensor.LocalBodyTempMaturityData.Count > 0)
            {
                count = selectSensor.LocalBodyTempMaturityData.Count;
            }

            // The Evravel app gets no strength or maturity summary rows.
            if (!GlobalValues.App.Equals(AppType.Evravel))
            {
                // The unit setting chooses the MPa or psi strength title key; the strength values
                // themselves come preformatted from the sensor's Local*String properties.
                if (AppSettingValues.GetUnit() == UnitType.Metric)
                {
                    if (count > 0)
                    {
                        strengthHeader = selectSensor.CableLabel + " " + StringService.GetLocalizedString("all_strength_mpa_capital");
                        combineMulTempStrength = selectSensor.LocalStrengthString;
                        bodyStrengthHeader = selectSensor.BodyLabel + " " + StringService.GetLocalizedString("all_strength_mpa_capital");
                        bodyMaturity = selectSensor.LocalBodyTempStrengthString;
                        csvModel.AddDescription(strengthHeader, combineMulTempStrength);
                        csvModel.AddDescription(bodyStrengthHeader, bodyMaturity);
                    }
                    else
                    {
                        soleStrengthTitle = StringService.GetLocalizedString("all_strength_mpa_capital");
                        soleStrengthHeader = selectSensor.LocalStrengthString;
                        csvModel.AddDescription(soleStrengthTitle, soleStrengthHeader);
                    }
                }
                else
                {
                    if (count > 0)
                    {
                        strengthHeader = selectSensor.CableLabel + " " + StringService.GetLocalizedString("all_strength_psi_capital");
                        combineMulTempStrength = selectSensor.LocalStrengthString;
                        bodyStrengthHeader = selectSensor.BodyLabel + " " + StringService.GetLocalizedString("all_strength_psi_capital");
                        bodyMaturity = selectSensor.LocalBodyTempStrengthString;
                        csvModel.AddDescription(strengthHeader, combineMulTempStrength);
                        csvModel.AddDescription(bodyStrengthHeader, bodyMaturity);
                    }
                    else
                    {
                        soleStrengthTitle = StringService.GetLocalizedString("all_strength_psi_capital");
                        soleStrengthHeader = selectSensor.LocalStrengthString;
                        csvModel.AddDescription(soleStrengthTitle, soleStrengthHeader);
                    }
                }

                // A missing mix or a TTF mix uses the unit-specific maturity title; any other
                // method type uses the "all_maturity_d_capital" title regardless of units.
                if (selectedMix == null || selectedMix.MethodType == MethodType.TTF)
                {
                    if (AppSettingValues.GetUnit() == UnitType.Metric)
                    {
                        if (count > 0)
                        {
                            // The cable and body rows share one title key and differ only by the
                            // label prefix and the source string.
                            maturityHeader = selectSensor.CableLabel + " " + StringService.GetLocalizedString("csv_maturity_title_metric");
                            maturity = selectSensor.LocalMaturityString;
                            bodyMaturityHeader = selectSensor.BodyLabel + " " + StringService.GetLocalizedString("csv_maturity_title_metric");
                            bodyMaturity = selectSensor.LocalBodyTempMaturityString;
                            csvModel.AddDescription(maturityHeader, maturity);
                            csvModel.AddDescription(bodyMaturityHeader, bodyMaturity);
                        }
                        else
                        {
                            soleMaturityTitle = StringService.GetLocalizedString("csv_maturity_title_metric");
                            soleMaturity = selectSensor.LocalMaturityString;
                            csvModel.AddDescription(soleMaturityTitle, soleMaturity);
                        }
                    }
                    else
                    {
                        if (count > 0)
                        {
                            maturityHeader = selectSensor.CableLabel + " " + StringService.GetLocalizedString("csv_maturity_title_imperial");
                            maturity = selectSensor.LocalMaturityString;
                            bodyMaturityHeader = selectSensor.BodyLabel + " " + StringService.GetLocalizedString("csv_maturity_title_imperial");
                            bodyMaturity = selectSensor.LocalBodyTempMaturityString;
                            csvModel.AddDescription(maturityHeader, maturity);
                            csvModel.AddDescription(bodyMaturityHeader, bodyMaturity);
                        }
                        else
                        {
                            soleMaturityTitle = StringService.GetLocalizedString("csv_maturity_title_imperial");
                            soleMaturity = selectSensor.LocalMaturityString;
                            csvModel.AddDescription(soleMaturityTitle, soleMaturity);
                        }
                    }
                }
                else
                {
                    // This title does not depend on the unit setting.
                    if (count > 0)
                    {
                        maturityHeader = selectSensor.CableLabel + " " + StringService.GetLocalizedString("all_maturity_d_capital");
                        maturity = selectSensor.LocalMaturityString;
                        bodyMaturityHeader = selectSensor.BodyLabel + " " + StringService.GetLocalizedString("all_maturity_d_capital");
                        bodyMaturity = selectSensor.LocalBodyTempMaturityString;
                        csvModel.AddDescription(maturityHeader, maturity);
                        csvModel.AddDescription(bodyMaturityHeader, bodyMaturity);
                    }
                    else
                    {
                        soleMaturityTitle = StringService.GetLocalizedString("all_maturity_d_capital");
                        soleMaturity = selectSensor.LocalMaturityString;
                        csvModel.AddDescription(soleMaturityTitle, soleMaturity);
                    }
                }
            }
        }

        /// <summary>
        /// Populates the temperature table.
        /// </summary>
        /// <param name="csvModel">Csv model.</param>
        /// <param name="selectSensor">Select sensor.</param>
        public static void PopulateTemperatureTable(CSVModel csvModel, Sensor selectSensor, LocalConcreteMix selectedMix)
        {
            // Headers are built before values, and both read the same pour index and channel
            // count, so their column choices line up.
            PopulateTableHeaders(csvModel, selectSensor, selectedMix);
            PopulateTableValues(csvModel, selectSensor);
        }

        /// <summary>
        /// Populates the table header.
        /// </summary>
        /// <param name="csvModel">Csv model.</param>
        /// <param name="selectSensor">Select sensor.</param>
        /// <param name="selectedMix">Selected mix.</param>
        public static void PopulateTableHeaders(CSVModel csvModel, Sensor selectSensor, LocalConcreteMix selectedMix)
        {
            // A null pour index means no pouring sample is known; the header then carries neither
            // a status column nor maturity/strength columns.
            var pourPoint = selectSensor.IndexPourtingAt;
            int count = 0;
            // The second channel is detected here from HumiditiesData. PopulateTableValues detects
            // it from LocalHumiditiesData, and the column layouts match only when both agree on
            // whether data is present.
            if (selectSensor.HumiditiesData != null && selectSensor.HumiditiesData.Count > 0)
            {
                count = selectSensor.HumiditiesData.Count;
            }

            var unit = "(";
            var strengthUnit = "";
            var multipletemperatureHeader = "";
            var maturityHeader = "";
            var temperatureHeader = "";
            // The unit suffix is wrapped in parentheses, for example "(" plus the metric text plus
            // ")", and is reused in every temperature column title.
            unit += AppSettingValues.GetUnit() == UnitType.Metric ? StringService.GetLocalizedString("csv_metric") + ")" : StringService.GetLocalizedString("csv_imperial") + ")";
            strengthUnit += AppSettingValues.GetUnit() == UnitType.Metric ? StringService.GetLocalizedString("mix_metric_strength") : StringService.GetLocalizedString("mix_imperial_strength");
            if (count > 0)
            {
                // With a second channel the temperature part becomes three columns: cable
                // temperature, body temperature and their difference. The strength part becomes
                // two columns, cable then body. This matches the order the rows write.
                multipletemperatureHeader = selectSensor.CableLabel + " " + StringService.GetLocalizedString("all_temperature_capital") + " " + unit + "," + selectSensor.BodyLabel + " " + StringService.GetLocalizedString("all_temperature_capital") + " " + unit + "," + StringService.GetLocalizedString("csv_difference") + unit;
                temperatureHeader = selectSensor.CableLabel + " " + StringService.GetLocalizedString("all_strength_capital") + " " + strengthUnit + "," + selectSensor.BodyLabel + " " + StringService.GetLocalizedString("all_strength_capital") + " " + strengthUnit;
            }
            else
            {
                // Single channel: one temperature column and one strength column.
                multipletemperatureHeader = StringService.GetLocalizedString("all_temperature_capital") + " " + unit;
                temperatureHeader = StringService.GetLocalizedString("all_strength_capital") + " " + strengthUnit;
            }

            if (pourPoint != null)
            {
                if (selectedMix != null)
                {
                    // TTF mixes take the unit-specific maturity title; other method types take the
                    // "csv_maturity_title_ea" title.
                    if (selectedMix.MethodType == MethodType.TTF)
                    {
                        maturityHeader = AppSettingValues.GetUnit() == UnitType.Metric ? StringService.GetLocalizedString("csv_maturity_title_metric") : StringService.GetLocalizedString("csv_maturity_title_imperial");
                    }
                    else
                    {
                        maturityHeader = StringService.GetLocalizedString("csv_maturity_title_ea");
                    }

                    if (count > 0)
                    {
                        // Two maturity columns are needed for two channels, so the title is
                        // duplicated with the cable and body prefixes.
                        maturityHeader = selectSensor.CableLabel + " " + maturityHeader + "," + selectSensor.BodyLabel + " " + maturityHeader;
                    }
                    // Full layout: sample number, date/time, temperatures, maturity, strength and
                    // status.
                    csvModel.DataHeader = StringService.GetLocalizedString("csv_sample_no") + "," + StringService.GetLocalizedString("csv_date_time") + "," + multipletemperatureHeader + ", " + maturityHeader + "," + temperatureHeader + "," + StringService.GetLocalizedString("csv_status");
                }
                else
                {
                    // With a pour index but no mix, only temperatures and status follow the sample
                    // and time columns.
                    csvModel.DataHeader = StringService.GetLocalizedString("csv_sample_no") + "," + StringService.GetLocalizedString("csv_date_time") + "," + multipletemperatureHeader + ", " + StringService.GetLocalizedString("csv_status");
                }
            }
            else
            {
                // Without a pour index there is no status column, matching the no-pour-index
                // branch of PopulateTableValues.
                csvModel.DataHeader = StringService.GetLocalizedString("csv_sample_no") + "," + StringService.GetLocalizedString("csv_date_time") + "," + multipletemperatureHeader;
            }

            // This runs last because it overwrites whatever header was chosen above. A mix flagged
            // as without calibration always gets the temperatures-plus-status layout, matching the
            // rows, which skip maturity and strength in that case.
            if (selectSensor.Mix != null && selectSensor.Mix.IsWithoutCalibration)
            {
                csvModel.DataHeader = StringService.GetLocalizedString("csv_sample_no") + "," + StringService.GetLocalizedString("csv_date_time") + "," + multipletemperatureHeader + ", " + StringService.GetLocalizedString("csv_status");
            }
        }

        /// <summary>
        /// Populates the table values.
        /// </summary>
        /// <param name="csvModel">Csv model.</param>
        /// <param name="selectSensor">Select sensor.</param>
        public static void PopulateTableValues(CSVModel csvModel, Sensor selectSensor)
        {
            // These locals live outside the loop and are reassigned on each row that uses them.
            float maturity = 0;
            float strength = 0;
            float bodyMaturity = 0;
            string status;
            var pourPoint = selectSensor.IndexPourtingAt;
            string rowData = "";
            // A new record list is created, so any rows from an earlier call are dropped.
            csvModel.DataRecords = new List<string>();
            float diff = 0;
            // The row count comes from TemperaturesData, but the values come from
            // LocalTemperaturesData, so the local list needs at least this many entries.
            var temperatureArrayCount = selectSensor.TemperaturesData.Count();
            var temperatures = selectSensor.LocalTemperaturesData;
            List<float> sensorHumidityData = new List<float>();
            List<float> sensorBodyMaturityData = new List<float>();
            List<float> sensorBodyStrengthData = new List<float>();
            int count = 0;
            // When the second series exists, the body maturity and body strength lists are copied
            // with it. They are then indexed by the same sample number, so they are expected to be
            // present and at least as long as the humidity list.
            if (selectSensor.LocalHumiditiesData != null && selectSensor.LocalHumiditiesData.Count > 0)
            {
                sensorHumidityData = selectSensor.LocalHumiditiesData.ToList();
                sensorBodyMaturityData = selectSensor.LocalBodyTempMaturityData.ToList();
                sensorBodyStrengthData = selectSensor.LocalBodyTempStrengthData.ToList();
                count = sensorHumidityData.Count;
            }

            var maturities = selectSensor.LocalMaturityData;
            var strengthes = selectSensor.LocalStrengthData;
            var startTime = selectSensor.LocalStartTime;
            List<DateTime> updatedTimes = new List<DateTime>();
            for (int i = 0; i < temperatureArrayCount; i++)
            {
                // Sample times are rebuilt from the start time rather than stored. With
                // LogInterval 15, sample index 3 is stamped 45 minutes after LocalStartTime.
                updatedTimes.Add(startTime.AddMinutes(selectSensor.LogInterval * i));
            }

            // With a pour index, each row carries a status column. Without one, the simpler loop
            // at the end writes only time, temperature and the optional second series.
            if (pourPoint != null)
            {
                for (int y = 0; y < temperatureArrayCount; y++)
                {
                    float humidity = 0;
                    string humidityString = "";
                    // Samples up to and including the pour index are marked before pouring. With
                    // pour index 4, sample numbers 1 to 5 are before pouring and 6 onward are
                    // after.
                    status = y <= pourPoint ? Core.Utility.StringService.GetLocalizedString("csv_status_beforepouring") : Core.Utility.StringService.GetLocalizedString("csv_status_afterpouring");
                    if (count > 0)
                    {
                        // When the second series is shorter than the temperatures, the cell is
                        // left empty and the value is taken as 0. The difference then equals the
                        // temperature's magnitude; 21.5 gives 21.50.
                        if (y < sensorHumidityData.Count)
                        {
                            humidity = sensorHumidityData[y];
                            humidityString = humidity.ToString("0.00", CultureInfo.InvariantCulture);
                        }
                        diff = Math.Abs(temperatures[y] - humidity);
                    }

                    // Maturity and strength are written only when the maturity list covers every
                    // temperature sample and the mix is not without calibration. Otherwise rows
                    // fall back to temperature, humidity and status.
                    if (maturities != null && maturities.Count() >= temperatureArrayCount && !(selectSensor.Mix != null && selectSensor.Mix.IsWithoutCalibration))
                    {
                        // Values above 100 are rounded to whole numbers, the rest to one decimal:
                        // 123.46 prints as 123 and 45.67 as 45.7. Strength data is indexed by the
                        // same sample number, so it must be at least as long as the maturity list
                        // checked above.
                        maturity = maturities[y] > 100 ? (float)Math.Round(maturities[y]) : (float)Math.Round(maturities[y], 1);
                        strength = strengthes[y] > 100 ? (float)Math.Round(strengthes[y]) : (float)Math.Round(strengthes[y], 1);
                        if (count > 0)
                        {
                            string bodyMaturityString = "";
                            string bodyStrengthString = "";
                            // Body maturity and strength are read only where the second series has
                            // a sample; past that point their cells stay empty so the column count
                            // does not change.
                            if (y < sensorHumidityData.Count)
                            {
                                bodyMaturity = sensorBodyMaturityData[y] > 100 ? (float)Math.Round(sensorBodyMaturityData[y]) : (float)Math.Round(sensorBodyMaturityData[y], 1);
                                float bodyStrength = sensorBodyStrengthData[y] > 100 ? (float)Math.Round(sensorBodyStrengthData[y]) : (float)Math.Round(sensorBodyStrengthData[y], 1);
                                bodyMaturityString = ((float)bodyMaturity).ToString(CultureInfo.InvariantCulture);
                                bodyStrengthString = ((float)bodyStrength).ToString(CultureInfo.InvariantCulture);
                            }

                            // Column order is sample number (1-based), time, temperature, second
                            // value, difference, cable maturity, body maturity, cable strength,
                            // body strength, status, matching the paired header.
                            rowData = (y + 1) + "," + updatedTimes[y].ToString(CultureInfo.InvariantCulture) + "," + ((float)temperatures[y]).ToString("0.00", CultureInfo.InvariantCulture) + "," + humidityString
                                + "," + Math.Abs(diff).ToString("0.00", CultureInfo.InvariantCulture) + ","
                                + ((float)maturity).ToString(CultureInfo.InvariantCulture) + "," + bodyMaturityString + ","
                                + ((float)strength).ToString(CultureInfo.InvariantCulture) + "," + bodyStrengthString + ","
                                + status;
                        }
                        else
                        {
                            // Single-channel order is sample number, time, temperature, maturity,
                            // strength and status.
                            rowData = (y + 1) + "," + updatedTimes[y].ToString(CultureInfo.InvariantCulture) + "," +
                                ((float)temperatures[y]).ToString("0.00", CultureInfo.InvariantCulture) + "," + ((float)maturity).ToString(CultureInfo.InvariantCulture)
                                + "," + ((float)strength).ToString(CultureInfo.InvariantCulture) + "," + status;
                        }
                    }
                    else if (count > 0)
                    {
                        // No maturity or strength is written here, because the data is too short
                        // or the mix is without calibration, but the second series and the
                        // difference are kept.
                        rowData = (y + 1) + "," + updatedTimes[y].ToString(CultureInfo.InvariantCulture) + "," + ((float)temperatures[y]).ToString("0.00", CultureInfo.InvariantCulture)
                            + "," + humidityString + "," + Math.Abs(diff).ToString("0.00", CultureInfo.InvariantCulture) + ","
                            + status;
                    }
                    else
                    {
                        // Minimal status row: sample number, time, temperature and status.
                        rowData = (y + 1) + "," + updatedTimes[y].ToString(CultureInfo.InvariantCulture) + "," + ((float)temperatures[y]).ToString("0.00", CultureInfo.InvariantCulture) + "," + status;
                    }
                    csvModel.DataRecords.Add(rowData);
                }
            }
            else
            {
                // Rows without a pour index have no status column.
                for (int y = 0; y < temperatureArrayCount; y++)
                {
                    if (count > 0)
                    {
                        float humidity = 0;
                        string humidityString = "";
                        if (y < sensorHumidityData.Count)
                        {
                            humidity = sensorHumidityData[y];
                            humidityString = humidity.ToString("0.00", CultureInfo.InvariantCulture);
                        }

                        // The same fallback applies as in the status branch: a missing second
                        // value counts as 0 and leaves its cell empty.
                        diff = Math.Abs(temperatures[y] - humidity);

                        rowData = (y + 1) + "," + updatedTimes[y].ToString(CultureInfo.InvariantCulture) + "," + ((float)temperatures[y]).ToString("0.00", CultureInfo.InvariantCulture) + "," + humidityString + "," + Math.Abs(diff).ToString("0.00", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        rowData = (y + 1) + "," + updatedTimes[y].ToString(CultureInfo.InvariantCulture) + "," + ((float)temperatures[y]).ToString("0.00", CultureInfo.InvariantCulture);
                    }

                    csvModel.DataRecords.Add(rowData);
                }
            }
        }

        /// <summary>
        /// Populates the footers.
        /// </summary>
        /// <param name="csvModel">Csv model.</param>
        /// <param name="selectSensor">Select sensor.</param>
        public static void PopulateFooters(CSVModel csvModel, Sensor selectSensor)
        {
            // A new footer list is created, so this step writes exactly the two lines added below.
            csvModel.Footers = new List<string>();
            // The app version is resolved through the service locator at export time, so an
            // IAppInfo service must be registered before this runs.
            var appVersion = ServiceLocator.GetService<IAppInfo>().AppVersion;
            var productName = "";
            // The product name is fixed here and is passed into the localized "generated by"
            // template.
            productName = "SmartRock";
            var deviceName = DeviceManager.GetModel();
            // Commas in the device model are replaced with "-" so the model does not add
            // separators to this comma-joined footer; "A,B" becomes "A-B". The OS version and
            // device type follow after a comma.
            var productNameString = string.Format(StringService.GetLocalizedString("csv_template_generated_by"), productName) + " " + appVersion + " " + string.Format(StringService.GetLocalizedString("csv_template_on_deviceInfo"), deviceName.Replace(",", "-")) + "," + DeviceManager.GetOSVersion() + "-" + DeviceManager.GetDeviceType();
            // Firmware and hardware version strings get a dot after their first character, so
            // "123" prints as "1.23". A null version stays null, and string.Format then inserts an
            // empty value.
            var sensorInfoString = string.Format(StringService.GetLocalizedString("csv_sensor_model"),
                selectSensor.ModelNumber) + "," +
                string.Format(StringService.GetLocalizedString("csv_sensor_fw"),
                selectSensor.FirmwareVersion?.Insert(1, ".")) + "," +
                string.Format(StringService.GetLocalizedString("csv_sensor_hw"),
                selectSensor.HardwareVersion?.Insert(1, "."));
            // The product and device line comes first, then the sensor model and versions line.
            csvModel.Footers.Add(productNameString);
            csvModel.Footers.Add(sensorInfoString);
        }
    }
}

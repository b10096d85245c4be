/*
 * Unit conversions, raw-sensor scaling, maturity accumulation, log-based strength and regression
 * fits, all as static methods with no shared state. Results come back as return values, through
 * ref parameters, or in lists the caller supplies. A time series is processed in order:
 * CalculateLastPointTimeAt gives the last sample time, and CalculateIndexPourtingAt compares
 * against it to find the pour index. That index feeds CalculateFloatsMaxMinData and either
 * CalculateMaturityDataTTF or CalculateMaturityDataEA. The resulting maturity list then feeds
 * CalculateStrengthData. An int.MaxValue pour index marks a pour after the last sample, and every
 * downstream method checks for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Utility.Extentions;

namespace Core.Utility
{
    public partial class Equation
    {
        /// <summary>
        /// Non-finite input returns null rather than propagating NaN or infinity; the same guard
        /// opens every converter through ConvertBpsitoBMPa. Example: 100 gives 100*9/5+32 = 212.
        /// </summary>
        public static double? ConvertCelsiusToFahrenheit(double celsius)
        {
            if (double.IsNaN(celsius) || double.IsInfinity(celsius))
            {
                return null;
            }

            return celsius * 9.0 / 5.0 + 32;
        }

        public static double? ConvertFahrenheitToCelsius(double fahrenheit)
        {
            if (double.IsNaN(fahrenheit) || double.IsInfinity(fahrenheit))
            {
                return null;
            }
            return (fahrenheit - 32) * 5 / 9.0;
        }

        /// <summary>
        /// Scales by 9/5 with no +32 offset, so 10 becomes 18; ConvertMaturityFahrenheitToCelsius
        /// divides by the same factor.
        /// </summary>
        public static double? ConvertMaturityCelsiusToFahrenheit(double c)
        {
            if (double.IsNaN(c) || double.IsInfinity(c))
            {
                return null;
            }

            return c * (9.0 / 5.0);
        }

        public static double? ConvertMaturityFahrenheitToCelsius(double c)
        {
            if (double.IsNaN(c) || double.IsInfinity(c))
            {
                return null;
            }

            return c / (9.0 / 5.0);
        }

        public static double? ConvertMpaToPsi(double mpa)
        {
            //https://www.translatorscafe.com/unit-converter/en/pressure/1-11/megapascal-psi/
            if (double.IsNaN(mpa) || double.IsInfinity(mpa))
            {
                return null;
            }

            // 1 gives 145.0377; ConvertPsiToMpa divides by the same factor, so the pair
            // round-trips.
            return mpa * 145.0377;
        }

        public static double? ConvertPsiToMpa(double psi)
        {
            if (double.IsNaN(psi) || double.IsInfinity(psi))
            {
                return null;
            }
            return psi / 145.0377;
        }

        public static double? ConvertAMpaToApsi(double aMPa, double bMPa)
        {
            if (double.IsNaN(aMPa) || double.IsInfinity(aMPa) ||
                double.IsNaN(bMPa) || double.IsInfinity(bMPa))
            {
                return null;
            }
            // Subtracts 0.255273 times bMPa before scaling: aMPa 10 and bMPa 1 give
            // 145.038*9.744727, about 1413.4.
            return 145.038 * (aMPa - bMPa * 0.255273);
        }

        public static double? ConvertApsiToAMPa(double apsi, double bpsi)
        {
            if (double.IsNaN(apsi) || double.IsInfinity(apsi) ||
                double.IsNaN(bpsi) || double.IsInfinity(bpsi))
            {
                return null;
            }

            // Inverts ConvertAMpaToApsi when bpsi comes from ConvertBMPatoBpsi: bpsi/145.038
            // recovers bMPa, so the added term restores the 0.255273*bMPa that was subtracted.
            return apsi / 145.038 + (bpsi / 145.038 * 0.255273);
        }

        public static double? ConvertBMPatoBpsi(double bMPa)
        {
            if (double.IsNaN(bMPa) || double.IsInfinity(bMPa))
            {
                return null;
            }

            return 145.038 * bMPa;
        }

        public static double? ConvertBpsitoBMPa(double bpsi)
        {
            if (double.IsNaN(bpsi) || double.IsInfinity(bpsi))
            {
                return null;
            }

            return bpsi / 145.038;
        }

        public static float CalculateTemperature(int sv)
        {
            // Raw values outside 1..2047 are replaced by 1, so the log argument is positive for
            // those inputs.
            double a = sv > 0 && sv < 2048 ? sv : 1;
            double b = Math.Log(a / (2047.0 - a));
            double q = 0.00335416;
            double c = 0.000256985;
            double e = 0.00000262013;
            double f = 0.0000000638309;
            // The reciprocal of a cubic in the log ratio has 273.15 subtracted. At sv 1023 the
            // ratio is about 1 and b about 0, so i is close to q and the result is about 25.
            double i = q + c * b + e * (b * b) + f * Math.Pow(b, 3);
            return (float)(1 / i - 273.15);
        }

        public static float CalculateSmartRock3Temperature(int sv)
        {
            // Same polynomial as CalculateTemperature, but the ratio uses the 16-bit full scale
            // 65535 and the input is not range-checked.
            double a = sv;
            double b = Math.Log(a / (65535.0 - a));
            double p = 0.00335416;
            double c = 0.000256985;
            double e = 0.00000262013;
            double f = 0.0000000638309;
            double i = p + c * b + e * (b * b) + f * Math.Pow(b, 3);
            return (float)(1 / i - 273.15);
        }
        public static float CalculateOnBoardTemperature(int value)
        {
            var a = 0.0008898;
            var b = 0.000251;
            var c = 0.0000001948;
            // 65535 would make the denominator below zero, so NaN is returned instead.
            if (value == 65535)
            {
                return float.NaN;
            }
            // The ratio is computed in int arithmetic and truncated before the log: value 32767
            // gives 327670000/32768 = 9999. The polynomial has no squared term, unlike
            // CalculateTemperature.
            var d = Math.Log(10000 * value / (65535 - value));
            var temp = (float)(1 / (a + b * d + c * Math.Pow(d, 3)) - 273.15);
            return temp;
        }

        public static float CalculateEvraVel2Temperature(int sv)
        {
            // Linear map of a 16-bit reading: 0 gives -46.85 and 65535 gives 128.87.
            return -46.85f + 175.72f * (sv / 65535f);
        }

        public static float CalculateEvraVel2RelativeHumidity(int sv)
        {
            // Clamped to 0..100: sv 0 maps to -6 and is raised to 0; 65535 maps to 119 and is
            // lowered to 100.
            float rh = -6f + 125f * (sv / 65535f);
            if (rh < 0)
            {
                rh = 0;
            }
            else if (rh > 100)
            {
                rh = 100;
            }
            return rh;
        }

        public static double CalculateVoltage(int sv)
        {
            double a = sv;
            // The same ratio CalculateTemperature takes the log of, without its range guard; sv
            // 1023 gives about 0.999.
            return a / (2047.0 - a);
        }

        public static double CalculateBatteryV3(int sensorData)
        {
            // 255 maps to 2.048.
            return sensorData * 2.048 / 255;
        }

        public static double CalculateBatteryV4(int sensorData)
        {
            // 2047 maps to 6.144, that is 2.048 times 3.
            return sensorData * 2.048 * 3 / 2047.0;
        }

        public static float calculateBatteryLevel(int batteryData)
        {
            // 2047 maps to 3.72.
            return (float)(batteryData * 1.24 * 3.0 / 2047.0);
        }

        public static float calculateSmartRock3BatteryLevel(int batteryData)
        {
            // batteryData / 2 is integer division, so odd inputs lose their half before the float
            // divide: 301 gives 150, then 1.5.
            return batteryData / 2 / 100f;
        }

        public static float CalculateMaturityIndex(double tempLast, double tempPresent, double totalMaturity, double datum)
        {
            // Adds one step to a running total: the mean of the two readings above the datum,
            // floored at 0, times 0.5. Example: 20 and 24 with datum -10 adds 32*0.5 = 16. The
            // returned total is also floored at 0.
            double tJavg = (tempLast + tempPresent) / 2 - datum;
            if (tJavg < 0)
            {
                tJavg = 0;
            }
            double logInterval = 0.5;
            var maturityIndex = (float)(totalMaturity + tJavg * logInterval);
            if (!(maturityIndex < 0))
            {
                return maturityIndex;
            }
            return 0;
        }

        public static float CalculateMaturityIndexforEquivalentAge(double tempLast, double tempPresent, double totalMaturity, double TS,
                            double q)
        {
            double tJavg = (tempLast + tempPresent) / 2;
            TS = 273 + TS;
            tJavg = 273 + tJavg;
            double deltaT = 1 / 48.0;//0.5/24

            // Adds exp(-q(1/T - 1/TS)) times 1/48 to the total, with both temperatures shifted by
            // 273. When the mean equals TS the factor is 1 and the step adds about 0.0208.
            var maturityIndex = (float)(Math.Exp((-q) * (1 / tJavg - 1 / (TS))) * deltaT + totalMaturity);
            if (!(maturityIndex < 0))
            {
                return maturityIndex;
            }
            return 0;
        }

        public static float CalculateMaturityIndexforEquivalentAgeResidue(double tempLast, double tempPresent, double residue, double TS,
                            double q)
        {
            double tJavg = (tempLast + tempPresent) / 2;
            TS = 273 + TS;
            tJavg = 273 + tJavg;
            // Same factor as CalculateMaturityIndexforEquivalentAge, but scaled by residue/60/24
            // instead of 1/48 and not added to a total; residue 1440 scales the factor by exactly
            // 1.
            var maturityIndex = (float)(Math.Exp((-q) * (1 / tJavg - 1 / (TS))) * (residue / 60 / 24));
            if (!(maturityIndex < 0))
            {
                return maturityIndex;
            }
            return 0;
        }

        public static float CalculateResidueMaturityIndex(double tempLast, double tempPresent, double residue, double datum)
        {
            // Unlike CalculateMaturityIndex, a mean below the datum returns 0 outright. Otherwise
            // the result is the mean above the datum times residue/60: 10 above the datum with
            // residue 30 gives 5.
            double tJavg = (tempLast + tempPresent) / 2 - datum;
            if (tJavg < 0)
            {
                return 0;
            }
            var maturityIndex = (float)(tJavg * (residue / 60));
            if (!(maturityIndex < 0))
            {
                return maturityIndex;
            }
            return 0;
        }

        public static bool CalculateLastPointTimeAt(
            ref long lastPointTimeAt,
            IList<float> data,
            long logInterval, // minute
            long startTimeAt)
        {
            if (data != null && data.Count > 0)
            {
                // logInterval is in minutes and the times in seconds: 5 samples at 15 minutes give
                // startTimeAt + 3600. Null or empty data leaves the ref unchanged, and the method
                // returns true either way.
                lastPointTimeAt = startTimeAt + (data.Count - 1) * 60 * logInterval;
            }

            return true;
        }

        public static bool CalculateIndexPourtingAt(
            ref int? indexPourtingAt,
            IList<float> data,
            long logInterval,               // minute
            long startTimeAt,
            long lastPointTimeAt,
            long pouringTimeAt)
        {
            // The ref must hold a value on entry for anything to be computed; a null stays null.
            if (!indexPourtingAt.HasValue)
            {
                return true;
            }

            // Missing data, a non-positive start or a pour before the start all clear the index.
            if (data == null
                || data.Count == 0
                || startTimeAt <= 0
                || pouringTimeAt < startTimeAt)
            {
                indexPourtingAt = null;
                return true;
            }

            if (pouringTimeAt > lastPointTimeAt)
            {
                // A pour after the last sample gets the int.MaxValue sentinel, which the min/max,
                // maturity and strength methods treat as no usable pour.
                indexPourtingAt = int.MaxValue;
                return true;
            }
            // Counts whole samples elapsed, truncated: start 1000, pour 3700 and interval 15 give
            // 2700/900 = 3.
            indexPourtingAt = (int)((pouringTimeAt - startTimeAt) / (60 * logInterval));
            return true;
        }

        public static bool CalculateFloatsMaxMinData(
            ref float? minimumTemperature,
            ref float? maximumTemperature,
            IList<float> data,
            int? indexStart)
        {
            // Both refs null on entry means nothing is computed; a value in either one requests
            // both.
            if (!minimumTemperature.HasValue && !maximumTemperature.HasValue)
            {
                return true;
            }

            // No data, or the after-last-sample sentinel, clears both.
            if (data == null || data.Count == 0 || indexStart == int.MaxValue)
            {
                minimumTemperature = null;
                maximumTemperature = null;
                return true;
            }

            // Without a usable start index, the whole series is scanned.
            if (!indexStart.HasValue || indexStart < 0)
            {
                minimumTemperature = data.Min();
                maximumTemperature = data.Max();
                return true;
            }

            var startIndex = indexStart.Value;
            var range = data.Count - startIndex;
            if (range < 0)
            {
                // A start beyond the end returns false and leaves both refs as they were.
                return false;
            }

            // Copied into a List so that GetRange can take the tail from startIndex to the end.
            var list = new List<float>(data);
            minimumTemperature = list?.GetRange(startIndex, range).Min();
            maximumTemperature = list?.GetRange(startIndex, range).Max();

            return true;
        }

        public static bool CalculateMaturityDataTTF(
            IList<float> maturityData,
            IList<float> data,
            int? indexPourtingAt,
            long tResidu, // Second
            long logInterval, // minute
            float mixDatum)
        {
            // The caller's list is cleared first, so any earlier content is discarded.
            maturityData.Clear();
            if (data is null || data.Count() == 0)
            {
                return true;
            }
            // In these three cases the method passes 0f and data.Count to the Fill extension
            // instead of accumulating.
            if ((!indexPourtingAt.HasValue)
                || indexPourtingAt == data.Count - 1
                || indexPourtingAt == int.MaxValue)
            {
                maturityData.Fill(0f, data.Count());
                return true;
            }

            var indexStart = indexPourtingAt.Value;

            int i = 0;

            // Both tResidu paths give the same layout: zeros at indices 0..indexStart, the partial
            // first interval at indexStart+1, then running sums. With indexStart 2 and 6 samples,
            // this branch adds index 0, the loop adds 1 and 2, the next step adds 3 and the last
            // loop adds 4 and 5.
            if (tResidu == 0 && i == 0)
            {
                maturityData.Add(0);
                i++;
            }

            for (; i <= indexPourtingAt; ++i)
            {
                maturityData.Add(0);
            }

            if (tResidu == 0)
            {
                maturityData.Add(0);
            }
            else
            {
                // The partial interval after the pour uses the mean of the two samples around the
                // pour minus mixDatum, floored at 0, times tResidu seconds in hours: mean 20,
                // datum 0 and tResidu 1800 give 10.
                float tj = (data[indexStart] + data[indexStart + 1]) / 2
                    - mixDatum;

                if (tj <= 0)
                {
                    tj = 0;
                }

                var tmp = tj * tResidu / 60f / 60f;
                maturityData.Add(tmp);
            }
            ++i;
            for (; i < data.Count(); ++i)
            {
                float tj = (data[i - 1] + data[i]) / 2 - mixDatum;

                if (tj <= 0)
                {
                    tj = 0;
                }

                // Each later step adds the mean above mixDatum times logInterval in hours to the
                // previous total: a mean of 22 at 15 minutes adds 5.5.
                var tresu = tj * logInterval / 60f + maturityData[i - 1];

                maturityData.Add(tresu);
            }

            return true;
        }

        public static bool CalculateStrengthData(
            IList<float> strengthData,
            IList<float> maturityData,
            int? indexPourtingAt,
            float mixA,
            float mixB)
        {
            // Uses the pour index and sentinel the same way as the maturity builders, so entries
            // through indexStart are 0.
            strengthData.Clear();
            if (maturityData is null || (maturityData.Count() == 0))
            {
                return true;
            }
            if ((!indexPourtingAt.HasValue)
                || indexPourtingAt == maturityData.Count - 1
                || indexPourtingAt == int.MaxValue)
            {
                strengthData.Fill(0f, maturityData.Count());
                return true;
            }

            var indexStart = indexPourtingAt.Value;

            for (var i = 0; i < maturityData.Count(); i++)
            {
                if (i <= indexStart)
                {
                    strengthData.Add(0);
                }
                else
                {
                    // Computes mixA + mixB*log10(maturity), floored at 0: mixA -20, mixB 15 and
                    // maturity 1000 give 25. A maturity of 0 gives a log10 of negative infinity,
                    // which a positive mixB then floors to 0.
                    float tmp = mixA + (float)(mixB * Math.Log10(maturityData[i]));

                    if (tmp < 0) { tmp = 0; }

                    strengthData.Add(tmp);
                }
            }

            return true;
        }

        public static bool CalculateMaturityDataEA(
            IList<float> maturityData,
            IList<float> data,
            int? indexPourtingAt,
            long tResidu, // Second
            long logInterval, // minute
            float mixQ,
            float mixTs)
        {
            // Same index layout and sentinel handling as CalculateMaturityDataTTF. Each step
            // instead adds exp(-mixQ(1/T - 1/(mixTs+273))) times the step length in days, where T
            // is the mean of two samples plus 273.
            maturityData.Clear();
            if (data is null || data.Count() == 0)
            {
                return true;
            }
            if ((!indexPourtingAt.HasValue)
                || indexPourtingAt == data.Count - 1
                || indexPourtingAt == int.MaxValue)
            {
                maturityData.Fill(0f, data.Count());
                return true;
            }

            var indexStart = indexPourtingAt.Value;

            int i = 0;

            if (tResidu == 0 && i == 0)
            {
                maturityData.Add(0);
                i++;
            }

            for (; i <= indexStart; ++i)
            {
                maturityData.Add(0);
            }

            if (tResidu == 0)
            {
                maturityData.Add(0);
            }
            else
            {
                var t = (data[indexStart] + data[indexStart + 1]) / 2 + 273;
                // tResidu / 60 is long division, so the residue is cut to whole minutes before the
                // conversion to days: 90 seconds counts as 1 minute.
                var tmp = (float)(Math.Exp(-mixQ * (1 / t - (1 / (mixTs + 273)))) * (float)(tResidu / 60) / 60 / 24);
                maturityData.Add(tmp);
            }
            ++i;
            for (; i < data.Count(); ++i)
            {
                var t = (data[i - 1] + data[i]) / 2 + 273;
                var intervalInDay = (float)(logInterval / 1440d); //24*60
                // When the mean equals mixTs the factor is 1, so a 15-minute interval adds
                // 15/1440, about 0.0104.
                var tresu = (float)(Math.Exp(-mixQ * (1 / t - (1 / (mixTs + 273)))) * intervalInDay) + maturityData[i - 1];

                maturityData.Add(tresu);
            }

            return true;
        }

        public static double CalculateStrength(double a, double b, double maturity)
        {
            // Same formula as CalculateStrengthData, without the floor at 0.
            return a + b * Math.Log10(maturity);
        }

        public static double[] CalculateLinearRegression(double[] x, double[] y)
        {
            // Ordinary least squares of y on x; y needs at least x.Length entries. The result is
            // slope first, then intercept, the reverse of CalculateLogarithmicRegression. Example:
            // x 1,2,3 and y 2,4,6 give {2, 0}.
            int n = x.Length;
            double sx = 0;
            double sy = 0;
            double sx2 = 0;

            for (int i = 0; i < n; ++i)
            {
                sx = sx + x[i];
                sx2 = sx2 + x[i] * x[i];
                sy = sy + y[i];
            }

            double mx = sx / n;
            double my = sy / n;

            double varx = 0;
            double vary = 0;
            double varxy = 0;

            for (int i = 0; i < n; ++i)
            {
                varx = varx + (x[i] - mx) * (x[i] - mx);
                vary = vary + (y[i] - my) * (y[i] - my);
                varxy = varxy + (x[i] - mx) * (y[i] - my);
            }

            // If every x is equal, varx is 0 and the slope becomes infinite or NaN; an empty input
            // gives NaN means.
            double b = varxy / varx;
            double a = my - b * mx;

            return new double[] { b, a };
        }

        public static double[] CalculateLogarithmicRegression(double[] x, double[] y)
        {
            // Fits y = A + B*log10(x) by least squares on log10 x, so every x must be positive;
            // the result is intercept first, then slope. Example: x 10,100 and y 1,3 give logs
            // 1,2, B = (14-12)/(10-9) = 2 and A = (4-6)/2 = -1.
            int n = x.Length;
            double sx = 0;
            double sijkl = 0;
            double sy = 0;
            double sx2 = 0;

            for (int i = 0; i < n; ++i)
            {
                sx = sx + Math.Log10(x[i]);
                sijkl = sijkl + y[i] * Math.Log10(x[i]);
                sy = sy + y[i];
                sx2 = sx2 + Math.Pow(Math.Log10(x[i]), 2);
            }

            double B = (n * sijkl - sy * sx) / (n * sx2 - sx * sx);
            double A = (sy - B * sx) / n;

            return new double[] { A, B };
        }
    }
}

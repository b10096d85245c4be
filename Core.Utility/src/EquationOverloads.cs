using System.Collections.Generic;

namespace Core.Utility
{
    /// <summary>
    /// The call forms Core.DAL's Sensor uses: min/max over the whole series, and mix coefficients
    /// passed as the double values the mixes store.
    /// </summary>
    public partial class Equation
    {
        /// <summary>
        /// Min and max over all of data, as when no pour index is known.
        /// </summary>
        public static bool CalculateFloatsMaxMinData(
            ref float? minimumTemperature,
            ref float? maximumTemperature,
            IList<float> data)
        {
            return CalculateFloatsMaxMinData(ref minimumTemperature, ref maximumTemperature, data, null);
        }

        public static bool CalculateMaturityDataTTF(
            IList<float> maturityData,
            IList<float> data,
            int? indexPourtingAt,
            long tResidu, // Second
            long logInterval, // minute
            double mixDatum)
        {
            return CalculateMaturityDataTTF(maturityData, data, indexPourtingAt, tResidu, logInterval, (float)mixDatum);
        }

        public static bool CalculateMaturityDataEA(
            IList<float> maturityData,
            IList<float> data,
            int? indexPourtingAt,
            long tResidu, // Second
            long logInterval, // minute
            double mixQ,
            double mixTs)
        {
            return CalculateMaturityDataEA(maturityData, data, indexPourtingAt, tResidu, logInterval, (float)mixQ, (float)mixTs);
        }
    }
}

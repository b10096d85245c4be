/*
 * Turns a list of concrete mix calibrations into a JSON array of [maturity, strength] pairs,
 * skipping any entry that lacks either value.
 */
using System.Collections.Generic;
using Core.DAL.DBModel;
using Newtonsoft.Json;

namespace Core.DAL.Extension
{
    public static class ListValue
    {
        public static string ToStringValue(this IList<ConcreteMixCalibration> calibrations)
        {
            // An empty list gives an empty string, but a list whose entries all lack a value still
            // gives "[]".
            if (calibrations.Count == 0)
            {
                return string.Empty;
            }

            var values = new List<List<double>>();
            foreach (var t in calibrations)
            {
                if ((t.Maturity == null) || (t.Strength == null))
                {
                    continue;
                }

                var c = new List<double> {t.Maturity.Value, t.Strength.Value};
                values.Add(c);
            }

            return JsonConvert.SerializeObject(values);
        }
    }
}

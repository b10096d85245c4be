/*
 * Compares and copies values between a source and a destination type using generics and
 * reflection. The generic Equals checks the type arguments and then relies on IComparable. The
 * double? overload compares within a small tolerance. CopyPrimitiveFields copies writable
 * properties that match by name, skips certain property types, and logs failures instead of
 * throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace Core.Utility
{
	public static class VersusTool<SourceT, DestinationT>
    {
        public static bool Equals(SourceT from, DestinationT to)
        {
            // This compares the type arguments, not the runtime types of the values.
            if (typeof(SourceT) != typeof(DestinationT))
                return false;

            if (from == null)
                return to == null;

            // A value whose type is not IComparable falls through to false, even when both
            // arguments are the same reference.
            if (from is IComparable && ((IComparable)from).Equals((IComparable)to))
                return true;

            return false;
        }

        public static bool Equals(double? from, double? to)
        {
            if (from == null)
                return to == null;
            if (to == null)
                return from == null;

            // For example, 1.0 and 1.0000005 differ by 5e-7, which is within 1e-6, so they are
            // equal.
            if (Math.Abs(to.Value - from.Value) <= 0.000001)
                return true;

            return false;
        }

        public static void CopyPrimitiveFields(SourceT from, DestinationT to)
        {
            Type fromType = from.GetType();
            // When the type arguments match, destination properties are looked up on the source's
            // runtime type.
            Type toType = typeof(SourceT) == typeof(DestinationT) ? fromType : to.GetType();

            foreach (PropertyInfo fromViewPropertyInfo in fromType.GetRuntimeProperties())
            {
                try
                {
                    PropertyInfo toViewPropertyInfo = toType.GetRuntimeProperty(fromViewPropertyInfo.Name);

                    if (toViewPropertyInfo == null) continue;

                    if (!toViewPropertyInfo.CanWrite) continue;

                    // These are exact type checks: a property declared as List<string> is copied,
                    // and only properties declared as IList are skipped.
                    if (toViewPropertyInfo.PropertyType == typeof(DateTime)
                        || toViewPropertyInfo.PropertyType == typeof(List<float>)
                        || toViewPropertyInfo.PropertyType == typeof(IList)
                        || (GTConstant.IgnoreProperties != null && GTConstant.IgnoreProperties.Contains(toViewPropertyInfo.PropertyType)))
                        continue;

                    // Reference-type values are assigned, not cloned, so both objects share the
                    // same instance afterwards.
                    toViewPropertyInfo.SetValue(to, fromViewPropertyInfo.GetValue(from, null), null);
                }
                catch (Exception ex)
                {
                    // A failure on one property, such as a type mismatch, is logged and the loop
                    // moves on to the next property.
                    Logger.Debug(ex);
                }
            }
        }
    }
}

/*
 * Declares a logic-free marker attribute, excluded from code-coverage figures, that may be placed
 * on types, members, delegates and events.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Core.BLE.RefitInternalGenerated
{
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class |
                     AttributeTargets.Constructor |
                     AttributeTargets.Delegate |
                     AttributeTargets.Enum |
                     AttributeTargets.Event |
                     AttributeTargets.Field |
                     AttributeTargets.Interface |
                     AttributeTargets.Method |
                     AttributeTargets.Property |
                     AttributeTargets.Struct)]
    sealed class PreserveAttribute : Attribute
    {
        /// <summary>
        /// Both flags default to false, and nothing in this class reads them.
        /// </summary>
        public bool AllMembers;
        public bool Conditional;
    }
}

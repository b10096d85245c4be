using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.ExceptionServices;

namespace SmartRock.RefitInternalGenerated
{
    /// <summary>
    /// Marks types and members that the Xamarin linker must keep even when it sees no static
    /// reference, such as ones reached only by reflection. The two public fields are read by the
    /// linker by name, so their names and types must stay as they are.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [AttributeUsage(
        System.AttributeTargets.Class
            | AttributeTargets.Constructor
            | AttributeTargets.Delegate
            | AttributeTargets.Enum
            | AttributeTargets.Event
            | AttributeTargets.Field
            | AttributeTargets.Interface
            | AttributeTargets.Method
            | AttributeTargets.Property
            | AttributeTargets.Struct
    )]
    sealed class PreserveAttribute : System.Attribute
    {
        //
        // Summary:
        //     Whether to preserve all members in a class or type. If set to true it will preserve
        //     all members in a class or type.
        //
        // Remarks:
        //     Setting this property to true will instruct the Xamarin optimization process
        //     to preserve all members in a class or type. If set to false or not set, only the
        //     requested member will be preserved
        public bool AllMembers;

        //
        // Summary:
        //     Whether to conditionally preserve a class,type, or member. If set to true it will
        //     conditionally preserve a class, type or member. If set to false or not set the
        //     preserved item will be unconditionally preserved.
        //
        // Remarks:
        //     Setting this property to true will instruct the Xamarin optimization process to
        //     conditionally preserve a class, type, or member.
        public bool Conditional;
    }
}

/*
 * Declares a sealed marker attribute with no behaviour of its own; it can be applied to types and
 * members and is excluded from code coverage.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace OBRIVIK.MOB.APP.WALLET.DROID.RefitInternalGenerated
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    [ExcludeFromCodeCoverage]
    internal sealed class PreserveAttribute : Attribute
    {
        /// <summary>
        /// Both flags default to false, and nothing in this class reads them.
        /// </summary>
        public bool AllMembers;
        public bool Conditional;
    }
}

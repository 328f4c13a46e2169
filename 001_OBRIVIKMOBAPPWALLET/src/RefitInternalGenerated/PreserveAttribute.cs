using System;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable IDE1006 //Refit names cannot be ignored
#pragma warning disable CS1591 //Missing documentation warning can be ignored

namespace OBRIVIK.MOB.APP.WALLET.RefitInternalGenerated
{
    /// <summary>
    /// Keeps this declaration out of code coverage results.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    sealed class PreserveAttribute : Attribute
    {
#pragma warning disable IDE1006 // Naming Styles
        public bool AllMembers;
        public bool Conditional;
#pragma warning restore IDE1006 // Naming Styles
    }

}
#pragma warning restore CS1591
#pragma warning restore IDE1006

#pragma warning restore 1591
#pragma warning restore 8073
#pragma warning restore 3016
#pragma warning restore 8603
#pragma warning restore 8620
#pragma warning restore 8714
#pragma warning restore 8714

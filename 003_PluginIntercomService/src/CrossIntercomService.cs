/*
 * Exposes one lazily created IIntercomService through Current, building an
 * IntercomServiceImplementation on first access.
 */
using System;
using System.Threading;


namespace Plugin.IntercomService
{
    public static class CrossIntercomService
    {
        /// <summary>
        /// PublicationOnly lets concurrent first reads each run the factory, but only one result is
        /// stored and returned to every caller.
        /// </summary>
        private static readonly Lazy<IIntercomService> implementation = new Lazy<IIntercomService>(() => CreateIntercomService(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        public static IIntercomService Current
        {
            get
            {
                var ret = implementation.Value;
                // A null result from the factory is reported as a NotImplementedException instead
                // of being handed back.
                if (ret == null)
                {
                    throw NotImplementedInReferenceAssembly();
                }
                return ret;
            }
        }

        private static IIntercomService CreateIntercomService()
        {
            return new IntercomServiceImplementation();
        }

        internal static Exception NotImplementedInReferenceAssembly()
        {
            return new NotImplementedException("This functionality is not implemented in the portable version of this assembly.  You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
        }
    }
}

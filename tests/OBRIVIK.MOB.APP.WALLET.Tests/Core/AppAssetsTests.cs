/*
 * Checks that the app's embedded assets load in full: the production environment settings, every
 * text of IStringsService and every colour of IColorsService. Each test calls TestPlatform.Init
 * first, then reads the interface's properties by reflection. It collects the names of those with
 * no usable value, so one failure lists every gap.
 */
using System;
using System.Linq;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Services;
using Xunit;

namespace OBRIVIK.MOB.APP.WALLET.Tests.Core
{
    /// <summary>
    /// The settings, texts and colours the app loads from its embedded Assets files.
    /// </summary>
    public class AppAssetsTests
    {
        [Fact]
        public void ProdSettingsAreLoaded()
        {
            // App.Init has run EnvironmentService.Init with the compiled environment.
            TestPlatform.Init();
            var environment = ServiceLocator.Get<IEnvironmentService>();

            Assert.True(environment.IsInitialized);
            Assert.Equal(EnvironmentType.Prod, environment.Environment);
            Assert.Equal("5j6pBInGnOZ54XBQ7CjIeQMiMzM7d0BBUzXnEQESuSg=", environment.Key);
            Assert.Equal("7og7l6d+Tg90+53nvzNuwQ==", environment.Iv);
            Assert.Equal("http://127.0.0.1:5080/", environment.WalletApiEndpoint);
            // Only string and Uri properties are checked, and a Uri is compared through ToString.
            // The ?. makes a null property count as missing instead of throwing.
            var missing = typeof(IEnvironmentService).GetProperties()
                .Where(property => property.PropertyType == typeof(string) || property.PropertyType == typeof(Uri))
                .Where(property => string.IsNullOrEmpty(property.GetValue(environment)?.ToString()))
                .Select(property => property.Name);
            Assert.Empty(missing);
        }

        [Fact]
        public void EveryTextIsPresent()
        {
            TestPlatform.Init();
            var strings = ServiceLocator.Get<IStringsService>();

            var missing = typeof(IStringsService).GetProperties()
                .Where(property => property.PropertyType == typeof(string))
                .Where(property => string.IsNullOrWhiteSpace((string)property.GetValue(strings)))
                .Select(property => property.Name);
            Assert.Empty(missing);
        }

        [Fact]
        public void EveryColourResolves()
        {
            TestPlatform.Init();
            // The colours service is built directly with new rather than taken from
            // ServiceLocator.
            var colors = new UxColorsService();

            var unresolved = typeof(IColorsService).GetProperties()
                .Where(property => !ResolvesToHexColour(() => (string)property.GetValue(colors)))
                .Select(property => property.Name);
            Assert.Empty(unresolved);
        }

        /// <summary>
        /// A colour reads as hex digits (the service strips the leading '#'); an unknown name throws.
        /// </summary>
        private static bool ResolvesToHexColour(Func<string> read)
        {
            try
            {
                var value = read();
                // Exactly 6 or 8 hex digits pass, so "FF00AA" is accepted while a 7-digit value
                // fails.
                return (value.Length == 6 || value.Length == 8) && value.All(Uri.IsHexDigit);
            }
            catch (System.Reflection.TargetInvocationException)
            {
                // Reflection wraps an exception thrown inside the getter in
                // TargetInvocationException, so an unknown colour name ends up here as false.
                return false;
            }
        }
    }
}

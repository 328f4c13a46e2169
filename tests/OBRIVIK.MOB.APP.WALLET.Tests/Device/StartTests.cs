/*
 * Launches the app on the device host and checks where start-up ends, depending on which store is
 * reported as the installer. The constructor and Dispose both clear the installing store and the
 * app data. Every test therefore starts as a first run with no installer set, and no test leaves
 * one behind for the next.
 */
using System;
using OBRIVIK.MOB.APP.WALLET.DROID.Activities;
using OBRIVIK.MOB.APP.WALLET.Services;
using Xunit;

namespace OBRIVIK.MOB.APP.WALLET.Tests.Device
{
    using DeviceHost;

    /// <summary>
    /// The app's start on the device host: WalletApplication, the splash screen, the store check and the first
    /// navigation. Each test starts with the app's data cleared, so the app's own App.Init runs again.
    /// </summary>
    public sealed class StartTests : IDisposable
    {
        /// <summary>
        /// The package name reported as the installer. With it, start-up reaches Launcher; with
        /// null it stops at the bad-installation alert.
        /// </summary>
        const string GOOGLE_PLAY = "com.android.vending";

        static readonly TimeSpan ShownWithin = TimeSpan.FromSeconds(10);

        public StartTests()
        {
            Device.SetInstallingStore(null);
            Device.ClearAppData();
        }

        public void Dispose()
        {
            Device.SetInstallingStore(null);
            Device.ClearAppData();
        }

        [Fact]
        public void StartFromTheStoreReachesLauncher()
        {
            Device.SetInstallingStore(GOOGLE_PLAY);

            Device.Launch();

            Assert.True(Device.Wait("loginButton", ShownWithin));
            Assert.IsType<LauncherActivity>(Device.CurrentActivity);
            Assert.NotNull(Device.Find("registerButton"));
        }

        [Fact]
        public void StartFromAnUnknownStoreStopsAtTheBadInstallationAlertAndCloses()
        {
            Device.Launch();

            Assert.True(Device.Wait(ServiceLocator.Get<IStringsService>().GoogleBadInstallationMessage, ShownWithin));
            Assert.IsType<SplashActivity>(Device.CurrentActivity);
            Assert.NotNull(Device.CurrentDialog);

            // Accepting the bad-installation alert closes the app instead of moving on.
            Device.Tap("acceptButton");

            Assert.False(Device.IsAppOpen);
        }

        [Fact]
        public void BackOnLauncherClosesTheApp()
        {
            Device.SetInstallingStore(GOOGLE_PLAY);
            Device.Launch();
            Assert.True(Device.Wait("loginButton", ShownWithin));

            // On Launcher, Back ends the app rather than going to an earlier screen.
            Device.Back();

            Assert.False(Device.IsAppOpen);
        }
    }
}

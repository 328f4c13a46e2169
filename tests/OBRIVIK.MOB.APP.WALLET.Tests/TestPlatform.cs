// Test doubles for the platform services that the Android app registers in App.Init (IPreferencesService,
// IGeneralService, INavigationService, IAnalyticsService, IIntercomService). Tests call TestPlatform.Init() so the
// core starts through its own App.Init with these in place; members no test reaches throw NotSupportedException.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
using OBRIVIK.MOB.APP.WALLET.Services;
using Xunit;

// ServiceLocator is one static dictionary without locking, so tests that register services must not run beside tests
// that read them.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OBRIVIK.MOB.APP.WALLET.Tests
{
    /// <summary>
    /// Starts the core once per test run, as the Android Application does, with test doubles as platform services.
    /// </summary>
    public static class TestPlatform
    {
        #region Fields

        private static readonly object initLock = new object();
        private static bool isInitialized;

        #endregion

        #region Methods

        /// <summary>
        /// Runs App.Init with the platform registrations once; later calls do nothing, unless the app started on the
        /// device host has since registered its own services in their place.
        /// </summary>
        public static void Init()
        {
            lock (initLock)
            {
                if (isInitialized && ServiceLocator.Get<INavigationService>() is TestNavigationService)
                {
                    return;
                }

                App.Init(() =>
                {
                    ServiceLocator.Register<IPreferencesService, TestPreferencesService>();
                    ServiceLocator.Register<IGeneralService, TestGeneralService>();
                    ServiceLocator.Register<INavigationService, TestNavigationService>();
                    ServiceLocator.Register<IAnalyticsService, TestAnalyticsService>();
                    ServiceLocator.Register<IIntercomService, TestIntercomService>();
                });
                isInitialized = true;
            }
        }

        #endregion
    }

    /// <summary>
    /// Preferences kept in memory for the test run.
    /// </summary>
    public class TestPreferencesService : IPreferencesService
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Set(string value, string key = null) => Store(value, key);

        public void Set(bool value, string key = null) => Store(value, key);

        public void Set(int value, string key = null) => Store(value, key);

        public string Get(string defaultValue, string key = null) => Read(defaultValue, key);

        public bool Get(bool defaultValue, string key = null) => Read(defaultValue, key);

        public int Get(int defaultValue, string key = null) => Read(defaultValue, key);

        public DateTime Get(DateTime defaultValue, string key = null) => Read(defaultValue, key);

        public void Clear()
        {
            lock (values)
            {
                values.Clear();
            }
        }

        public bool PreviousVersionData() => false;

        public void ClearPreviousVersionData()
        {
        }

        private void Store(object value, string key)
        {
            lock (values)
            {
                values[key] = value;
            }
        }

        private T Read<T>(T defaultValue, string key)
        {
            lock (values)
            {
                return values.TryGetValue(key, out var value) && value is T typedValue ? typedValue : defaultValue;
            }
        }
    }

    /// <summary>
    /// Plain fixed device facts of an Android phone in English.
    /// </summary>
    public class TestGeneralService : IGeneralService
    {
        public Enums.OperatingSystem OperatingSystem => Enums.OperatingSystem.Android;

        public string OperatingSystemVersion => "14";

        public string DeviceModel => "Test device";

        public string DeviceIdentifier => "test-device-identifier";

        public string CurrentLanguage => "en";

        public ThemeMode CurrentThemeMode => ThemeMode.Light;

        public AppStatus CurrentAppStatus => AppStatus.InForeground;

        public string AppVersion => "1.0.0";

        public string AppVersionCode => "1";

        public string DeviceIpAddress => "127.0.0.1";

        public Task<bool> CheckInternetConnectionAsync() => Task.FromResult(true);

        public Task OpenEmailAppAsync(string email, string subject) => throw new NotSupportedException();

        public Task OpenCallAppAsync(string number) => throw new NotSupportedException();

        public Task OpenSmsAppAsync(string number, string message) => throw new NotSupportedException();

        public Task ShowAppInStoreAsync() => throw new NotSupportedException();

        public void CopyToClipboard(string text) => throw new NotSupportedException();

        public void OpenLocationWithExternalApp(LocationDto location) => throw new NotSupportedException();

        public Task OpenRelatedAppAsync(RelatedApp app) => throw new NotSupportedException();

        public void Vibrate(int ms) => throw new NotSupportedException();
    }

    /// <summary>
    /// Navigation that is never in progress, so commands can run; no screen is opened.
    /// </summary>
    public class TestNavigationService : INavigationService
    {
        public NavigationParameters NavigationParameters { get; set; }

        public bool IsNavigating { get; set; }

        public string CurrentViewModelType { get; set; }

        public Task PushAsync(string viewModelName, IDictionary<ushort, object> parameters) => throw new NotSupportedException();

        public Task PopAsync(IDictionary<ushort, object> parameters) => throw new NotSupportedException();

        public Task SetRootAsync(string viewModelName, IDictionary<ushort, object> parameters) => throw new NotSupportedException();
    }

    /// <summary>
    /// Analytics that records nothing.
    /// </summary>
    public class TestAnalyticsService : IAnalyticsService
    {
        public void LogEvent(string eventName, IDictionary<string, string> eventParameters)
        {
        }

        public void SetCurrentScreen(string pageName)
        {
        }
    }

    /// <summary>
    /// Chat service with no messenger behind it.
    /// </summary>
    public class TestIntercomService : IIntercomService
    {
        public void Init(string AppKeyAndroid, string AppIdAndroid, string AppKeyiOS, string AppIdiOS)
        {
        }

        public void SetLauncherVisibility(bool isVisible) => throw new NotSupportedException();

        public void RegisterIdentifiedUser(string userId, string userName, string userEmail) => throw new NotSupportedException();

        public void Logout() => throw new NotSupportedException();

        public void RegisterUnidentifiedUser()
        {
        }

        public void DisplayMessenger() => throw new NotSupportedException();
    }
}

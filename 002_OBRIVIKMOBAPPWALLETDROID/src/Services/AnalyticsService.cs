using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using OBRIVIK.MOB.APP.WALLET.Services;

namespace OBRIVIK.MOB.APP.WALLET.DROID.Services
{
    /// <summary>
    /// Analytics on Android: no analytics backend is wired to this build, so events and screen
    /// views are written to the debug log only.
    /// </summary>
    public class AnalyticsService : IAnalyticsService
    {
        private const string TAG = "Analytics";

        public void LogEvent(string eventName, IDictionary<string, string> eventParameters)
        {
            var parameters = eventParameters == null
                ? string.Empty
                : string.Join(", ", eventParameters.Select(x => $"{x.Key}={x.Value}"));
            Debug.WriteLine($"{TAG}: event {eventName} {parameters}");
        }

        public void SetCurrentScreen(string pageName)
        {
            Debug.WriteLine($"{TAG}: screen {pageName}");
        }
    }
}

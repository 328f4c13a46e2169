/*
 * Contract for logging named analytics events with string parameters and recording the current
 * screen.
 */
using System.Collections.Generic;

namespace OBRIVIK.MOB.APP.WALLET.Services
{
    public interface IAnalyticsService
    {
        void LogEvent(string eventName, IDictionary<string, string> eventParameters);
        void SetCurrentScreen(string pageName);
    }
}

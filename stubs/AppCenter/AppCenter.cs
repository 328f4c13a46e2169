// Stand-in for the AppCenter crash-reporting SDK (Microsoft.AppCenter, Microsoft.AppCenter.Crashes), which is not
// served here: the five members the core calls, writing to the log instead of reporting to the service.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Console.Error.WriteLine($"[AppCenter] started with {services?.Length ?? 0} service(s)");
        }

        public static Task SetEnabledAsync(bool enabled) => Task.CompletedTask;
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public enum UserConfirmation { DontSend, Send, AlwaysSend }

    public class ErrorAttachmentLog { }

    public class Crashes
    {
        public static void NotifyUserConfirmation(UserConfirmation userConfirmation) { }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            Console.Error.WriteLine($"[AppCenter] error: {exception}");
            if (properties != null)
                foreach (var property in properties)
                    Console.Error.WriteLine($"[AppCenter]   {property.Key}: {property.Value}");
        }
    }
}

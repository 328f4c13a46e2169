// Stand-in for the Intercom chat SDK's Android binding (Binding.Intercom.Android): keeps what the app gives it
// (app key and id, the registered user, launcher visibility, whether the messenger is shown), talks to no service.
// Its messenger is a window over the app that names who chats (the identified user or an anonymous visitor), closed
// by back.
using Android.App;
using Android.OS;
using Android.Widget;
using Binding.Intercom.Android.Identity;

namespace Binding.Intercom.Android
{
    public class Intercom
    {
        public static readonly int Visible = 0;
        public static readonly int Gone = 8;

        static Intercom client;
        Messenger messenger;

        public static Application Application { get; private set; }
        public static string ApiKey { get; private set; }
        public static string AppId { get; private set; }

        public Registration User { get; private set; }
        public bool IsUnidentified { get; private set; }
        public int LauncherVisibility { get; private set; } = Gone;
        public bool MessengerShown { get; private set; }

        public static void Initialize(Application application, string apiKey, string appId)
        {
            Application = application;
            ApiKey = apiKey;
            AppId = appId;
            client = new Intercom();
        }

        public static Intercom Client() => client ?? throw new System.InvalidOperationException("Intercom is not initialized");

        public void RegisterUnidentifiedUser()
        {
            User = null;
            IsUnidentified = true;
        }

        public void RegisterIdentifiedUser(Registration registration)
        {
            User = registration;
            IsUnidentified = false;
        }

        public void SetLauncherVisibility(int visibility) => LauncherVisibility = visibility;

        /// <summary>Shows the messenger over the current activity (on the main thread); it is shown until closed.</summary>
        public void DisplayMessenger()
        {
            MessengerShown = true;
            new Handler(Looper.MainLooper).Post(() => (messenger = new Messenger(this)).Show());
        }

        public void Logout()
        {
            User = null;
            IsUnidentified = false;
            MessengerShown = false;
            messenger?.Dismiss();
        }

        /// <summary>The messenger's window: who chats, over the app.</summary>
        public sealed class Messenger : Dialog
        {
            internal Messenger(Intercom intercom) : base(ActivityThread.CurrentActivity)
            {
                var user = intercom.User;
                SetContentView(new TextView(Context) { Text = user == null ? "Messenger: chatting as an anonymous visitor" : $"Messenger: chatting as {user.UserAttributes?.Name} ({user.Email})" });
                DismissEvent += (sender, e) => intercom.MessengerShown = false;
            }
        }
    }
}

namespace Binding.Intercom.Android.Identity
{
    public class UserAttributes
    {
        public string Name { get; private set; }

        public class Builder
        {
            string name;

            public Builder WithName(string name)
            {
                this.name = name;
                return this;
            }

            public UserAttributes Build() => new UserAttributes { Name = name };
        }
    }

    public class Registration
    {
        public UserAttributes UserAttributes { get; private set; }
        public string UserId { get; private set; }
        public string Email { get; private set; }

        public static Registration Create() => new Registration();

        public Registration WithUserAttributes(UserAttributes userAttributes)
        {
            UserAttributes = userAttributes;
            return this;
        }

        public Registration WithUserId(string userId)
        {
            UserId = userId;
            return this;
        }

        public Registration WithEmail(string email)
        {
            Email = email;
            return this;
        }
    }
}

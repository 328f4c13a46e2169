// Stand-in for the Intercom chat SDK's Android binding (Binding.Intercom.Android): keeps what the app gives it
// (app key and id, the registered user, launcher visibility, whether the messenger is shown), talks to no service.
using Android.App;
using Binding.Intercom.Android.Identity;

namespace Binding.Intercom.Android
{
    public class Intercom
    {
        public static readonly int Visible = 0;
        public static readonly int Gone = 8;

        static Intercom client;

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

        public void DisplayMessenger() => MessengerShown = true;

        public void Logout()
        {
            User = null;
            IsUnidentified = false;
            MessengerShown = false;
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

// Stand-in for Android.App (Mono.Android): the application, activities, dialogs and the device's activity
// manager (ActivityThread). ActivityThread runs the app on the main thread as Android does: it creates the
// Application subclass, starts activities and runs their lifecycle, keeps the windows on screen (activities,
// dialogs, popups) and keeps what the app opened outside itself (browser, store, phone, e-mail...). The
// NotificationManager keeps the notification tray; a tapped notification sends its PendingIntent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    #region Attributes

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool AllowBackup { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public Android.Views.SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    #endregion

    #region Application

    /// <summary>The app process's application object (the app's subclass carries [Application]).</summary>
    public class Application : ContextWrapper
    {
        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application() : base(null)
        {
        }

        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The application context.</summary>
        public static Context Context => ActivityThread.Application;

        public virtual void OnCreate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (callbacks) callbacks.Add(callback);
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (callbacks) callbacks.Remove(callback);
        }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            IActivityLifecycleCallbacks[] registered;
            lock (callbacks) registered = callbacks.ToArray();
            foreach (var callback in registered)
                call(callback);
        }

        public interface IActivityLifecycleCallbacks : Android.Runtime.IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }
    }

    #endregion

    #region Service

    /// <summary>A component of the app that runs without a screen (created by the system for the intents it takes).</summary>
    public class Service : ContextWrapper
    {
        public Service() : base(ActivityThread.Application)
        {
        }
    }

    #endregion

    #region Activity

    /// <summary>A screen of the app. Its lifecycle is run by ActivityThread on the main thread.</summary>
    public class Activity : ContextThemeWrapper
    {
        internal enum State { Initialized, Created, Started, Resumed, Paused, Stopped, Destroyed }

        Window window;
        FragmentManager fragmentManager;
        string title;

        public Activity()
        {
        }

        protected Activity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal State LifecycleState { get; set; }

        internal Bundle LaunchOptions { get; set; }

        internal void Attach(Application application, Intent intent, int themeResId)
        {
            AttachBaseContext(application);
            if (themeResId != 0)
                SetTheme(themeResId);
            Intent = intent;
            window = new Window(this, this);
        }

        public Application Application => ActivityThread.Application;

        public Intent Intent { get; set; }

        public Window Window => window;

        public IWindowManager WindowManager => Android.Views.WindowManager.Instance;

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this);

        public virtual string Title
        {
            get => title;
            set => title = value;
        }

        public bool IsFinishing { get; internal set; }

        public bool IsDestroyed => LifecycleState == State.Destroyed;

        public View CurrentFocus => window?.CurrentFocus;

        /// <summary>The enter and exit animations asked for with OverridePendingTransition (kept, not played).</summary>
        public (int Enter, int Exit) PendingTransition { get; private set; }

        #region Content

        public virtual void SetContentView(int layoutResId) => window.SetContentView(layoutResId);

        public virtual void SetContentView(View view) => window.SetContentView(view);

        public virtual void SetContentView(View view, ViewGroup.LayoutParams parameters) => window.SetContentView(view, parameters);

        public View FindViewById(int id) => window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        #endregion

        #region Lifecycle

        // As on Android, the base lifecycle methods tell the application's lifecycle callbacks.

        protected virtual void OnCreate(Bundle savedInstanceState) => Application?.Dispatch(callback => callback.OnActivityCreated(this, savedInstanceState));

        protected virtual void OnStart() => Application?.Dispatch(callback => callback.OnActivityStarted(this));

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume() => Application?.Dispatch(callback => callback.OnActivityResumed(this));

        protected virtual void OnPostResume()
        {
        }

        protected virtual void OnPause() => Application?.Dispatch(callback => callback.OnActivityPaused(this));

        protected virtual void OnStop() => Application?.Dispatch(callback => callback.OnActivityStopped(this));

        protected virtual void OnDestroy() => Application?.Dispatch(callback => callback.OnActivityDestroyed(this));

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        internal void PerformCreate(Bundle state) => OnCreate(state);
        internal void PerformStart() => OnStart();
        internal void PerformRestart() => OnRestart();
        internal void PerformResume() { OnResume(); OnPostResume(); }
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();
        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        /// <summary>The back key: finishes the activity unless overridden.</summary>
        public virtual void OnBackPressed() => Finish();

        /// <summary>Called for each touch (key or touch) that reaches the activity.</summary>
        public virtual void OnUserInteraction()
        {
        }

        /// <summary>A touch on the screen: OnUserInteraction on a finger down, then the touched view.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent ev)
        {
            if (ev.Action == MotionEventActions.Down)
                OnUserInteraction();
            return ActivityThread.DispatchToTarget(ev);
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
        }

        #endregion

        #region Actions

        /// <summary>Runs the action now on the main thread, or posts it there from another thread.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
                action();
            else
                new Handler(Looper.MainLooper).Post(action);
        }

        public override void StartActivity(Intent intent, Bundle options) => ActivityThread.StartActivity(this, intent, options);

        /// <summary>Closes the activity: pause, stop and destroy follow on the main thread; the one below resumes.</summary>
        public virtual void Finish() => ActivityThread.FinishActivities(new[] { this });

        /// <summary>Closes this activity and every activity below it in the task.</summary>
        public void FinishAffinity() => ActivityThread.FinishActivities(ActivityThread.ActivitiesUpTo(this));

        public void OverridePendingTransition(int enterAnim, int exitAnim) => PendingTransition = (enterAnim, exitAnim);

        /// <summary>Asks the user for permissions; the answer comes in OnRequestPermissionsResult.</summary>
        public void RequestPermissions(string[] permissions, int requestCode) => ActivityThread.RequestPermissions(this, permissions, requestCode);

        public override Java.Lang.Object GetSystemService(string name) => name == WindowService ? Android.Views.WindowManager.Instance : base.GetSystemService(name);

        #endregion

        public override string ToString() => GetType().FullName;
    }

    /// <summary>Options for starting an activity (the transition animations are kept, not played).</summary>
    public class ActivityOptions : Java.Lang.Object
    {
        const string EnterKey = "android:activity.animEnterRes";
        const string ExitKey = "android:activity.animExitRes";

        readonly int enter;
        readonly int exit;

        ActivityOptions(int enter, int exit)
        {
            this.enter = enter;
            this.exit = exit;
        }

        public static ActivityOptions MakeCustomAnimation(Context context, int enterResId, int exitResId) => new ActivityOptions(enterResId, exitResId);

        public Bundle ToBundle()
        {
            var bundle = new Bundle();
            bundle.PutInt(EnterKey, enter);
            bundle.PutInt(ExitKey, exit);
            return bundle;
        }
    }

    #endregion

    #region Dialog

    /// <summary>A window over the current activity from Show() until Dismiss(); ShowEvent and DismissEvent follow on the main thread.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        readonly Window window;

        public Dialog(Context context) : this(context, 0)
        {
        }

        public Dialog(Context context, int themeResId)
        {
            Context = themeResId == 0 ? context : new ContextThemeWrapper(context, themeResId);
            OwnerActivity = ActivityThread.ActivityOf(context);
            window = new Window(Context, this);
        }

        public Context Context { get; }

        public Activity OwnerActivity { get; }

        public Window Window => window;

        public bool IsShowing { get; private set; }

        public bool Cancelable { get; private set; } = true;

        public bool CanceledOnTouchOutside { get; private set; } = true;

        public string Title { get; private set; }

        public event EventHandler ShowEvent;

        public event EventHandler DismissEvent;

        public event EventHandler CancelEvent;

        public bool RequestWindowFeature(int featureId) => window.RequestFeature((WindowFeatures)featureId);

        public virtual void SetContentView(int layoutResId) => window.SetContentView(layoutResId);

        public virtual void SetContentView(View view) => window.SetContentView(view);

        public View FindViewById(int id) => window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void SetCancelable(bool flag) => Cancelable = flag;

        public void SetCanceledOnTouchOutside(bool cancel) => CanceledOnTouchOutside = cancel;

        public void SetTitle(string title) => Title = title;

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }

        public virtual void Show()
        {
            if (IsShowing)
                return;
            IsShowing = true;
            ActivityThread.AddWindow(window);
            OnStart();
            new Handler(Looper.MainLooper).Post(() => ShowEvent?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>Closes the dialog (on the main thread; from another thread it is posted there).</summary>
        public virtual void Dismiss()
        {
            if (!Looper.MainLooper.IsCurrentThread)
            {
                new Handler(Looper.MainLooper).Post(Dismiss);
                return;
            }
            if (!IsShowing)
                return;
            IsShowing = false;
            ActivityThread.RemoveWindow(window);
            OnStop();
            new Handler(Looper.MainLooper).Post(() => DismissEvent?.Invoke(this, EventArgs.Empty));
        }

        public void Hide() => Dismiss();

        /// <summary>Cancels the dialog (back key or outside touch when cancelable): CancelEvent, then dismiss.</summary>
        public virtual void Cancel()
        {
            new Handler(Looper.MainLooper).Post(() => CancelEvent?.Invoke(this, EventArgs.Empty));
            Dismiss();
        }

        public virtual void OnBackPressed()
        {
            if (Cancelable)
                Cancel();
        }
    }

    #endregion

    #region Fragments (platform)

    /// <summary>The platform fragment manager of an activity (the dialog fragments shown through it).</summary>
    public class FragmentManager : Java.Lang.Object
    {
        internal FragmentManager(Activity activity)
        {
            Activity = activity;
        }

        internal Activity Activity { get; }
    }

    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }

        public Context Context => Activity;

        public Resources Resources => Activity?.Resources ?? ActivityThread.Resources;

        public bool RetainInstance { get; set; }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }

    /// <summary>A fragment shown as a dialog: Show creates the dialog, its view and resumes it; Dismiss pauses and closes it.</summary>
    public class DialogFragment : Fragment
    {
        bool cancelable = true;

        public Dialog Dialog { get; private set; }

        public bool Cancelable
        {
            get => cancelable;
            set
            {
                cancelable = value;
                Dialog?.SetCancelable(value);
            }
        }

        public string Tag { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public void Show(FragmentManager manager, string tag)
        {
            Activity = manager.Activity;
            Tag = tag;
            new Handler(Looper.MainLooper).Post(() =>
            {
                OnCreate(null);
                Dialog = OnCreateDialog(null);
                Dialog.SetCancelable(cancelable);
                var view = OnCreateView(LayoutInflater.From(Activity), null, null);
                if (view != null)
                    Dialog.SetContentView(view);
                Dialog.Show();
                OnResume();
            });
        }

        public void Dismiss()
        {
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (Dialog == null || !Dialog.IsShowing)
                    return;
                OnPause();
                Dialog.Dismiss();
                OnDestroy();
            });
        }
    }

    #endregion

    #region System services

    /// <summary>The notification tray of this app: what is posted stays there until the app cancels it or the user taps it.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        static readonly List<Notification> tray = new List<Notification>();

        internal NotificationManager()
        {
        }

        /// <summary>How many times the app cleared its notifications.</summary>
        public int CancelAllCount { get; private set; }

        /// <summary>The notifications in the tray, newest first.</summary>
        public static IReadOnlyList<Notification> Tray
        {
            get { lock (tray) return tray.ToList(); }
        }

        public void CancelAll()
        {
            CancelAllCount++;
            Clear();
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
        }

        /// <summary>Posts a notification; one already posted with the same id is replaced.</summary>
        public void Notify(int id, Notification notification)
        {
            notification.Id = id;
            lock (tray)
            {
                tray.RemoveAll(shown => shown.Id == id);
                tray.Insert(0, notification);
            }
        }

        /// <summary>The user taps a notification: its content intent is sent and, when it cancels itself, it leaves the tray.</summary>
        public static void Tap(Notification notification)
        {
            if (notification.AutoCancel)
                lock (tray) tray.Remove(notification);
            notification.ContentIntent?.Send();
        }

        internal static void Clear()
        {
            lock (tray) tray.Clear();
        }
    }

    /// <summary>A notification as the tray shows it: its title and text, and what tapping it does.</summary>
    public class Notification : Java.Lang.Object
    {
        internal Notification(string title, string text, PendingIntent contentIntent, bool autoCancel)
        {
            Title = title;
            Text = text;
            ContentIntent = contentIntent;
            AutoCancel = autoCancel;
        }

        internal int Id { get; set; }
        public string Title { get; }
        public string Text { get; }
        public PendingIntent ContentIntent { get; }
        internal bool AutoCancel { get; }

        public override string ToString() => $"{Title}: {Text}";
    }

    public enum NotificationImportance
    {
        Default = 3,
        High = 4,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 0x04000000,
        UpdateCurrent = 0x08000000,
    }

    /// <summary>An intent the system sends later on the app's behalf (e.g. when its notification is tapped).</summary>
    public class PendingIntent : Java.Lang.Object
    {
        readonly Context context;
        readonly Intent intent;

        PendingIntent(Context context, Intent intent)
        {
            this.context = context;
            this.intent = new Intent(intent);
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent);

        /// <summary>Starts the activity from outside the app's screens, so in a new task as the system does.</summary>
        public void Send() => ActivityThread.StartActivity(context, new Intent(intent).AddFlags(ActivityFlags.NewTask), null);
    }

    /// <summary>The lock screen: this device has a secure lock (PIN) set.</summary>
    public class KeyguardManager : Java.Lang.Object
    {
        internal KeyguardManager()
        {
        }

        public bool IsKeyguardSecure => true;
    }

    #endregion

    #region ActivityThread

    /// <summary>An intent the app sent outside itself (to the browser, the store, the phone...), as the device showed it.</summary>
    public sealed class OpenedIntent
    {
        internal OpenedIntent(Intent intent, ComponentName handler)
        {
            Intent = intent;
            Handler = handler;
        }

        public Intent Intent { get; }

        /// <summary>The other app's activity that opened it.</summary>
        public ComponentName Handler { get; }

        public string Action => Intent.Action;

        public string Data => Intent.DataString;

        public Bundle Extras => Intent.Extras;

        public override string ToString() => $"{Handler.PackageName}: {Intent}";
    }

    /// <summary>A permission request waiting for the user's answer.</summary>
    public sealed class PermissionRequest
    {
        internal PermissionRequest(Activity activity, string[] permissions, int requestCode)
        {
            Activity = activity;
            Permissions = permissions;
            RequestCode = requestCode;
        }

        public Activity Activity { get; }
        public string[] Permissions { get; }
        public int RequestCode { get; }

        /// <summary>The system's dialog that asks the user, once shown.</summary>
        internal PermissionDialog Dialog { get; set; }

        public override string ToString() => string.Join(", ", Permissions);
    }

    /// <summary>The system's permission dialog over the app: its message, Allow and Deny; back denies.</summary>
    public sealed class PermissionDialog : Dialog
    {
        readonly PermissionRequest request;

        internal PermissionDialog(PermissionRequest request) : base(request.Activity)
        {
            this.request = request;
            SetCancelable(false);
            var layout = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            layout.AddView(new TextView(Context) { Text = $"Allow {ActivityThread.PackageName} to use {string.Join(", ", request.Permissions.Select(p => p.Substring(p.LastIndexOf('.') + 1)))}?" });
            foreach (bool allow in new[] { true, false })
            {
                var button = new Button(Context) { Text = allow ? "Allow" : "Deny" };
                button.Click += (sender, e) => ActivityThread.AnswerPermissionRequest(request, allow);
                layout.AddView(button);
            }
            SetContentView(layout);
        }

        public override void OnBackPressed() => ActivityThread.AnswerPermissionRequest(request, false);
    }

    /// <summary>
    /// The device's activity manager and window list. Launch starts the app; everything it does to the app runs
    /// on the main thread (Looper.MainLooper).
    /// </summary>
    public static class ActivityThread
    {
        /// <summary>Permissions granted at install (normal protection level); others wait for the user.</summary>
        static readonly string[] installPermissions =
        {
            "android.permission.INTERNET", "android.permission.ACCESS_NETWORK_STATE", "android.permission.VIBRATE",
            "android.permission.USE_BIOMETRIC", "android.permission.USE_FINGERPRINT", "android.permission.WAKE_LOCK",
            "android.permission.RECEIVE_BOOT_COMPLETED",
        };

        static readonly object gate = new object();
        static readonly List<Activity> activities = new List<Activity>();
        static readonly List<Window> windows = new List<Window>();
        static readonly List<OpenedIntent> openedOutside = new List<OpenedIntent>();
        static readonly List<Toast> toasts = new List<Toast>();
        static readonly List<PermissionRequest> permissionRequests = new List<PermissionRequest>();
        static readonly HashSet<string> grantedPermissions = new HashSet<string>();
        static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();
        static Assembly appAssembly;
        static Resources resources;
        static AssetManager assets;
        static AppManifest manifest;

        internal sealed class AppManifest
        {
            public string Package;
            public string VersionName;
            public int VersionCode;
            public XDocument Document;
        }

        #region App

        /// <summary>The app's assembly: the one holding the Application subclass (or the first activity started).</summary>
        public static Assembly AppAssembly
        {
            get => appAssembly;
            set
            {
                lock (gate)
                {
                    if (appAssembly == value)
                        return;
                    appAssembly = value;
                    resources = null;
                    assets = null;
                    manifest = null;
                }
            }
        }

        /// <summary>The folder of the app's output (its Resources/, Assets/ and AndroidManifest.xml).</summary>
        public static string AppDirectory
        {
            get
            {
                string folder = appAssembly == null || string.IsNullOrEmpty(appAssembly.Location) ? null : Path.GetDirectoryName(appAssembly.Location);
                return folder != null && Directory.Exists(Path.Combine(folder, "Resources")) ? folder : AppContext.BaseDirectory;
            }
        }

        public static Application Application { get; private set; }

        internal static Resources Resources
        {
            get
            {
                lock (gate)
                    return resources ??= new Resources(new ResourceTable(FindResourceClass(), Path.Combine(AppDirectory, "Resources")));
            }
        }

        internal static AssetManager Assets
        {
            get
            {
                lock (gate)
                    return assets ??= new AssetManager(Path.Combine(AppDirectory, "Assets"));
            }
        }

        internal static PackageManager PackageManager { get; } = new PackageManager();

        internal static ContentResolver ContentResolver { get; } = new ContentResolver();

        internal static AppManifest Manifest
        {
            get
            {
                lock (gate)
                {
                    if (manifest != null)
                        return manifest;
                    manifest = new AppManifest { Package = appAssembly?.GetName().Name?.ToLowerInvariant() ?? "app", VersionName = "1.0", VersionCode = 1 };
                    string file = Path.Combine(AppDirectory, "AndroidManifest.xml");
                    if (File.Exists(file))
                    {
                        XNamespace android = Android.Util.LayoutAttributes.AndroidNamespace;
                        var document = XDocument.Load(file);
                        manifest.Document = document;
                        manifest.Package = (string)document.Root.Attribute("package") ?? manifest.Package;
                        manifest.VersionName = (string)document.Root.Attribute(android + "versionName") ?? manifest.VersionName;
                        manifest.VersionCode = int.TryParse((string)document.Root.Attribute(android + "versionCode"), out var code) ? code : manifest.VersionCode;
                    }
                    return manifest;
                }
            }
        }

        /// <summary>The app's package name (the package of its AndroidManifest.xml).</summary>
        public static string PackageName => Manifest.Package;

        /// <summary>The app's generated Resource class (&lt;root namespace&gt;.Resource with nested Layout, Id...).</summary>
        static Type FindResourceClass()
        {
            if (appAssembly == null)
                return null;
            var candidates = appAssembly.GetTypes().Where(type => type.Name == "Resource" && type.GetNestedType("Id") != null).ToList();
            return candidates.FirstOrDefault(type => type.Namespace == appAssembly.GetName().Name) ?? candidates.FirstOrDefault();
        }

        /// <summary>The app's Application subclass (marked [Application]), or null.</summary>
        static Type FindApplicationClass() => appAssembly?.GetTypes()
            .Where(type => typeof(Application).IsAssignableFrom(type) && !type.IsAbstract)
            .OrderBy(type => type.GetCustomAttribute<ApplicationAttribute>() == null ? 1 : 0)
            .FirstOrDefault();

        /// <summary>The activity marked MainLauncher = true.</summary>
        internal static Type FindMainLauncher() => appAssembly?.GetTypes()
            .FirstOrDefault(type => typeof(Activity).IsAssignableFrom(type) && type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

        /// <summary>An app activity whose intent filter takes the intent (action and data scheme), or null.</summary>
        internal static Type FindActivityForIntent(Intent intent)
        {
            if (appAssembly == null || intent.Action == null)
                return null;
            string scheme = intent.Data?.ToString() is string data && data.Contains(':') ? data.Substring(0, data.IndexOf(':')) : null;
            return appAssembly.GetTypes().FirstOrDefault(type => typeof(Activity).IsAssignableFrom(type) &&
                type.GetCustomAttributes<IntentFilterAttribute>().Any(filter => filter.Actions.Contains(intent.Action) &&
                    (filter.DataScheme == null ? scheme == null : string.Equals(filter.DataScheme, scheme, StringComparison.OrdinalIgnoreCase))));
        }

        /// <summary>
        /// Starts the app as the launcher does: creates the Application subclass and runs OnCreate (once per
        /// process), then starts the MainLauncher activity with an intent carrying the given extras (as a tapped
        /// notification would). Returns once that activity has been created and resumed (or has finished). When the
        /// app already has activities and no extras are given, it is only brought back to the front.
        /// </summary>
        public static Activity Launch(Assembly app, Bundle extras = null)
        {
            if (extras == null && Application != null && Activities.Count > 0)
            {
                ReturnToApp();
                return CurrentActivity;
            }
            AppAssembly = app;
            Type launcher = FindMainLauncher() ?? throw new InvalidOperationException("The app has no activity with MainLauncher = true");
            var intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask);
            intent.SetComponent(new ComponentName(PackageName, launcher.FullName));
            if (extras != null)
                intent.PutExtras(extras);
            return Looper.MainLooper.Invoke(() =>
            {
                EnsureApplication();
                return LaunchActivity(launcher, intent, null);
            });
        }

        static void EnsureApplication()
        {
            if (Application != null)
                return;
            Type type = FindApplicationClass();
            Application application;
            if (type == null)
                application = new Application();
            else
            {
                var handleConstructor = type.GetConstructor(new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) });
                application = handleConstructor != null
                    ? (Application)handleConstructor.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer })
                    : (Application)Activator.CreateInstance(type, true);
            }
            Application = application;
            application.OnCreate();
            Firebase.Messaging.CloudMessaging.OnAppStarted();
        }

        #endregion

        #region Activities

        /// <summary>The app's activities, bottom to top (a copy).</summary>
        public static IReadOnlyList<Activity> Activities
        {
            get { lock (gate) return activities.ToList(); }
        }

        /// <summary>The activity on top (the one the user sees), or null when the app has none open.</summary>
        public static Activity CurrentActivity
        {
            get { lock (gate) return activities.LastOrDefault(activity => !activity.IsFinishing) ?? activities.LastOrDefault(); }
        }

        internal static IEnumerable<Activity> ActivitiesUpTo(Activity activity)
        {
            lock (gate)
            {
                int index = activities.IndexOf(activity);
                return index < 0 ? new[] { activity } : activities.Take(index + 1).ToList();
            }
        }

        internal static Activity ActivityOf(Context context)
        {
            for (int depth = 0; depth < 10 && context != null; depth++)
            {
                if (context is Activity activity)
                    return activity;
                context = (context as ContextWrapper)?.BaseContext;
            }
            return null;
        }

        /// <summary>
        /// Starts an activity of the app (created on the main thread) or, for an intent another app handles,
        /// keeps it as opened outside. An intent nothing on the device handles throws ActivityNotFoundException.
        /// </summary>
        internal static void StartActivity(Context from, Intent intent, Bundle options)
        {
            if (intent == null)
                throw new ArgumentNullException(nameof(intent));
            if (appAssembly == null && intent.Component?.Type != null)
                AppAssembly = intent.Component.Type.Assembly;
            var handler = PackageManager.ResolveActivity(intent) ?? throw new ActivityNotFoundException($"No Activity found to handle {intent}");
            Type type = handler.Type ?? (handler.PackageName == PackageName ? appAssembly?.GetType(handler.ClassName) : null);
            if (type == null)
            {
                var target = intent.Action == Intent.ActionChooser ? intent.Extras?.GetValue(Intent.ExtraIntent) as Intent ?? intent : intent;
                var shown = target == intent ? handler : PackageManager.ResolveActivity(target) ?? handler;
                var opened = new OpenedIntent(target, shown);
                lock (gate)
                    openedOutside.Add(opened);
                OpenedOutsideApp?.Invoke(null, opened);
                new Handler(Looper.MainLooper).Post(() => ShowOutsideApp(opened));
                return;
            }
            if (!(from is Activity) && !intent.Flags.HasFlag(ActivityFlags.NewTask))
                throw new Android.Util.AndroidRuntimeException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            new Handler(Looper.MainLooper).Post(() => LaunchActivity(type, intent, options));
        }

        /// <summary>The other app in front of this one (the app is in the background until the user comes back), or null.</summary>
        public static OpenedIntent OutsideAppInFront { get; private set; }

        /// <summary>Whether the launcher's home screen is in front (the home key was pressed).</summary>
        public static bool HomeScreenInFront => OutsideAppInFront?.Intent.Categories?.Contains(Intent.CategoryHome) == true;

        /// <summary>The other app comes in front: the current activity pauses and stops, as the app goes to the background.</summary>
        static void ShowOutsideApp(OpenedIntent opened)
        {
            OutsideAppInFront = opened;
            var top = CurrentActivity;
            if (top?.LifecycleState == Activity.State.Resumed)
                Pause(top);
            if (top?.LifecycleState == Activity.State.Paused)
                Stop(top);
        }

        /// <summary>The user leaves the other app and comes back to this one: the top activity restarts and resumes.</summary>
        public static void ReturnToApp() => Looper.MainLooper.Invoke(() =>
        {
            if (OutsideAppInFront == null)
                return;
            OutsideAppInFront = null;
            var top = CurrentActivity;
            if (top != null && !top.IsFinishing)
                ResumeFromBelow(top);
        });

        /// <summary>
        /// The home key: the launcher's home screen comes in front and the app goes to the background (its top
        /// activity pauses and stops).
        /// </summary>
        public static void PressHome() => Looper.MainLooper.Invoke(() => ShowOutsideApp(new OpenedIntent(
            new Intent(Intent.ActionMain).AddCategory(Intent.CategoryHome), new ComponentName("com.android.launcher", "com.android.launcher.Launcher"))));

        /// <summary>
        /// Closes the app as swiping it away from the recent apps does: every activity is finished (on the main
        /// thread, top first). The process, and so the Application object and static state, stays.
        /// </summary>
        public static void CloseApp() => Looper.MainLooper.Invoke(() =>
        {
            OutsideAppInFront = null;
            foreach (var activity in Activities.Reverse())
            {
                activity.IsFinishing = true;
                DestroyActivity(activity, false);
            }
            lock (gate)
                windows.Clear();
        });

        /// <summary>
        /// Clears the app's storage as the phone's settings do: the app is force-stopped (its activities closed and its
        /// process ended, so the next Launch creates the Application again), its preferences are deleted and its
        /// runtime permissions revoked.
        /// </summary>
        public static void ClearAppData()
        {
            CloseApp();
            Application = null;
            SharedPreferences.DeleteAll();
            NotificationManager.Clear();
            lock (gate)
            {
                grantedPermissions.Clear();
                permissionRequests.Clear();
            }
        }

        /// <summary>Raised (on the calling thread) for each intent the app opens outside itself.</summary>
        public static event EventHandler<OpenedIntent> OpenedOutsideApp;

        /// <summary>What the app opened outside itself, oldest first.</summary>
        public static IReadOnlyList<OpenedIntent> OpenedOutside
        {
            get { lock (gate) return openedOutside.ToList(); }
        }

        /// <summary>Creates and shows an activity on the main thread: create, start, resume; the one below pauses and stops.</summary>
        static Activity LaunchActivity(Type type, Intent intent, Bundle options)
        {
            EnsureApplication();
            OutsideAppInFront = null;
            var attribute = type.GetCustomAttribute<ActivityAttribute>();
            var top = CurrentActivity;
            bool singleTop = intent.Flags.HasFlag(ActivityFlags.SingleTop) || attribute?.LaunchMode == LaunchMode.SingleTop || attribute?.LaunchMode == LaunchMode.SingleTask;
            Activity existing;
            lock (gate)
                existing = activities.LastOrDefault(activity => activity.GetType() == type && !activity.IsFinishing);
            if (existing != null && (intent.Flags.HasFlag(ActivityFlags.ClearTop) || attribute?.LaunchMode == LaunchMode.SingleTask))
            {
                var above = Activities.SkipWhile(activity => activity != existing).Skip(1).ToList();
                if (singleTop)
                {
                    foreach (var activity in above.AsEnumerable().Reverse())
                        DestroyActivity(activity, true);
                    DeliverNewIntent(existing, intent);
                    return existing;
                }
                foreach (var activity in above.AsEnumerable().Reverse())
                    DestroyActivity(activity, true);
                DestroyActivity(existing, true);
                top = CurrentActivity;
            }
            else if (top != null && top.GetType() == type && singleTop && !top.IsFinishing)
            {
                DeliverNewIntent(top, intent);
                return top;
            }
            var earlier = intent.Flags.HasFlag(ActivityFlags.ClearTask) ? Activities : new List<Activity>();

            var created = CreateActivity(type);
            int theme = attribute?.Theme == null ? 0 : Resources.Table.GetIdOfReference(attribute.Theme);
            created.Attach(Application, intent, theme);
            created.LaunchOptions = options;
            if (top != null && top.LifecycleState == Activity.State.Resumed)
                Pause(top);
            lock (gate)
                activities.Add(created);
            AddWindow(created.Window);

            created.PerformCreate(null);
            created.LifecycleState = Activity.State.Created;
            if (created.IsFinishing)
            {
                DestroyActivity(created, false);
                return created;
            }
            created.PerformStart();
            created.LifecycleState = Activity.State.Started;
            Resume(created);
            if (top != null && top.LifecycleState == Activity.State.Paused)
                Stop(top);
            foreach (var activity in earlier.AsEnumerable().Reverse())
                DestroyActivity(activity, false);
            return created;
        }

        static Activity CreateActivity(Type type)
        {
            var handleConstructor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) }, null);
            if (type.GetConstructor(Type.EmptyTypes) == null && handleConstructor != null)
                return (Activity)handleConstructor.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer });
            return (Activity)Activator.CreateInstance(type, true);
        }

        static void DeliverNewIntent(Activity activity, Intent intent)
        {
            bool wasResumed = activity.LifecycleState == Activity.State.Resumed;
            if (wasResumed)
                Pause(activity);
            activity.PerformNewIntent(intent);
            if (activity == CurrentActivity)
                ResumeFromBelow(activity);
        }

        static void Pause(Activity activity)
        {
            activity.PerformPause();
            activity.LifecycleState = Activity.State.Paused;
        }

        static void Stop(Activity activity)
        {
            activity.PerformStop();
            activity.LifecycleState = Activity.State.Stopped;
        }

        static void Resume(Activity activity)
        {
            activity.PerformResume();
            activity.LifecycleState = Activity.State.Resumed;
            activity.Window.ScheduleLayout();
        }

        /// <summary>Brings an activity back to the front: restart and start when stopped, then resume.</summary>
        static void ResumeFromBelow(Activity activity)
        {
            if (activity.LifecycleState == Activity.State.Stopped)
            {
                activity.PerformRestart();
                activity.PerformStart();
                activity.LifecycleState = Activity.State.Started;
            }
            if (activity.LifecycleState != Activity.State.Resumed)
                Resume(activity);
        }

        /// <summary>Marks the activities finishing at once and closes them on the main thread, top first.</summary>
        internal static void FinishActivities(IEnumerable<Activity> closing)
        {
            var list = closing.Where(activity => !activity.IsFinishing).ToList();
            foreach (var activity in list)
                activity.IsFinishing = true;
            if (list.Count == 0)
                return;
            new Handler(Looper.MainLooper).Post(() =>
            {
                foreach (var activity in list.AsEnumerable().Reverse())
                    DestroyActivity(activity, true);
            });
        }

        /// <summary>Pauses, stops and destroys an activity, removing its windows; the new top resumes.</summary>
        static void DestroyActivity(Activity activity, bool resumeBelow)
        {
            if (activity.LifecycleState == Activity.State.Destroyed)
                return;
            activity.IsFinishing = true;
            bool wasTop = CurrentActivity == activity || activities.LastOrDefault() == activity;
            if (activity.LifecycleState == Activity.State.Resumed)
                Pause(activity);
            lock (gate)
            {
                activities.Remove(activity);
                windows.RemoveAll(window => window == activity.Window || ActivityOf(window.Context) == activity);
            }
            var below = CurrentActivity;
            if (resumeBelow && wasTop && below != null && !below.IsFinishing)
                ResumeFromBelow(below);
            if (activity.LifecycleState == Activity.State.Started || activity.LifecycleState == Activity.State.Paused)
                Stop(activity);
            activity.PerformDestroy();
            activity.LifecycleState = Activity.State.Destroyed;
        }

        #endregion

        #region Windows and input

        /// <summary>The windows on screen, bottom to top (activities, dialogs, popups).</summary>
        public static IReadOnlyList<Window> Windows
        {
            get { lock (gate) return windows.ToList(); }
        }

        /// <summary>The window on top of the screen (a dialog or popup over the current activity, or the activity).</summary>
        public static Window TopWindow
        {
            get { lock (gate) return windows.LastOrDefault(); }
        }

        internal static void AddWindow(Window window)
        {
            lock (gate)
            {
                windows.Remove(window);
                windows.Add(window);
            }
            window.ScheduleLayout();
        }

        internal static void RemoveWindow(Window window)
        {
            lock (gate)
                windows.Remove(window);
        }

        /// <summary>Toasts shown, oldest first.</summary>
        public static IReadOnlyList<Toast> Toasts
        {
            get { lock (gate) return toasts.ToList(); }
        }

        internal static void ShowToast(Toast toast)
        {
            lock (gate)
                toasts.Add(toast);
        }

        /// <summary>
        /// The back key (on the main thread): nothing on the home screen; another app in front is left (back to this
        /// app), a dialog on top is cancelled when cancelable, a popup dismissed, else the current activity's
        /// OnBackPressed runs.
        /// </summary>
        public static void PressBack() => Looper.MainLooper.Invoke(() =>
        {
            var window = TopWindow;
            if (HomeScreenInFront)
                return;
            if (OutsideAppInFront != null)
            {
                OutsideAppInFront = null;
                var top = CurrentActivity;
                if (top != null && !top.IsFinishing)
                    ResumeFromBelow(top);
            }
            else if (window?.Owner is Dialog dialog)
                dialog.OnBackPressed();
            else if (window?.Owner is PopupWindow popup && popup.Focusable)
                popup.Dismiss();
            else
            {
                var activity = CurrentActivity;
                if (activity != null)
                {
                    activity.OnUserInteraction();
                    activity.OnBackPressed();
                }
            }
        });

        static View touchTarget;

        /// <summary>
        /// A tap on a view (on the main thread): a finger down and up go through the activity's DispatchTouchEvent
        /// (for a view of an activity's window) to the view (touch listeners first, then a click), as a touch on
        /// the screen would.
        /// </summary>
        public static void Tap(View view) => Touch(view, null);

        /// <summary>
        /// A long press on a view (on the main thread): the finger is held down until the view under it (the first
        /// from it up that takes touches) performs its long click; when that is taken, the finger's release is a
        /// cancel, not a click, as on Android.
        /// </summary>
        public static void LongPress(View view) => Touch(view, () =>
        {
            var pressed = view;
            while (pressed != null && !pressed.TakesTouch)
                pressed = pressed.Parent as View;
            return pressed != null && pressed.Enabled && pressed.PerformLongClick();
        });

        /// <summary>A finger down and up on the view; held (when given) runs in between and, when true, turns the up into a cancel.</summary>
        static void Touch(View view, Func<bool> held) => Looper.MainLooper.Invoke(() =>
        {
            var window = view.Window;
            var activity = window?.Owner as Activity;
            long now = Looper.MainLooper.UptimeMillis;
            touchTarget = view;
            try
            {
                foreach (var step in new[] { MotionEventActions.Down, MotionEventActions.Up })
                {
                    var action = step == MotionEventActions.Up && held != null && held() ? MotionEventActions.Cancel : step;
                    var motion = MotionEvent.Obtain(now, now, action, view.X + view.Width / 2f, view.Y + view.Height / 2f, 0);
                    if (activity != null && window?.Owner == activity)
                        activity.DispatchTouchEvent(motion);
                    else
                        DispatchToTarget(motion);
                }
            }
            finally
            {
                touchTarget = null;
            }
        });

        /// <summary>
        /// Types text into a text field (the view, or the first EditText inside it) as the keyboard would: a tap to
        /// focus it, then one character at a time at the end of the text (each one runs the text watchers).
        /// </summary>
        public static void TypeText(View view, string text)
        {
            var field = TextField(view);
            Tap(field);
            foreach (char character in text ?? string.Empty)
                Looper.MainLooper.Invoke(() =>
                {
                    field.Text += character;
                    (field as EditText)?.SetSelection(field.Length());
                });
        }

        /// <summary>
        /// Erases a text field's text (the view, or the first EditText inside it) as the keyboard's delete key would:
        /// a tap to focus it, then one character at a time from the end (each one runs the text watchers).
        /// </summary>
        public static void EraseText(View view)
        {
            var field = TextField(view);
            Tap(field);
            for (int count = Looper.MainLooper.Invoke(() => field.Length()); count > 0; count--)
                Looper.MainLooper.Invoke(() =>
                {
                    field.Text = field.Text.Substring(0, Math.Max(0, field.Length() - 1));
                    (field as EditText)?.SetSelection(field.Length());
                });
        }

        static TextView TextField(View view) => view as EditText ?? FindFirst<EditText>(view) ?? view as TextView
            ?? throw new ArgumentException($"{view} is not a text field");

        /// <summary>The keyboard's action key (Done) in the focused text field of the top window.</summary>
        public static void PressKeyboardAction() => Looper.MainLooper.Invoke(() =>
        {
            if (TopWindow?.CurrentFocus is TextView field)
                field.OnEditorAction(Android.Views.InputMethods.ImeAction.Done);
        });

        static T FindFirst<T>(View view) where T : View
        {
            if (view is T match)
                return match;
            if (view is ViewGroup group)
                foreach (var child in group.Children)
                    if (FindFirst<T>(child) is T found)
                        return found;
            return null;
        }

        /// <summary>Delivers a touch to the tapped view, then to its parents until one takes it.</summary>
        internal static bool DispatchToTarget(MotionEvent motion)
        {
            for (var view = touchTarget; view != null; view = view.Parent as View)
                if (view.DispatchTouchEvent(motion))
                    return true;
            return false;
        }

        #endregion

        #region Permissions and services

        /// <summary>Permission requests waiting for the user, oldest first.</summary>
        public static IReadOnlyList<PermissionRequest> PendingPermissionRequests
        {
            get { lock (gate) return permissionRequests.ToList(); }
        }

        /// <summary>Raised when the app asks the user for permissions.</summary>
        public static event EventHandler<PermissionRequest> PermissionRequested;

        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var request = new PermissionRequest(activity, permissions, requestCode);
            if (permissions.All(permission => CheckPermission(permission) == Permission.Granted))
            {
                new Handler(Looper.MainLooper).Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => Permission.Granted).ToArray()));
                return;
            }
            lock (gate)
                permissionRequests.Add(request);
            PermissionRequested?.Invoke(null, request);
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (PendingPermissionRequests.Contains(request))
                    (request.Dialog = new PermissionDialog(request)).Show();
            });
        }

        /// <summary>The user's answer to the oldest pending permission request: allow or deny all it asks.</summary>
        public static void AnswerPermissionRequest(bool allow) =>
            AnswerPermissionRequest(PendingPermissionRequests.FirstOrDefault() ?? throw new InvalidOperationException("No permission request is pending"), allow);

        /// <summary>The user's answer to a permission request (its dialog closes): allow or deny all it asks.</summary>
        internal static void AnswerPermissionRequest(PermissionRequest request, bool allow)
        {
            lock (gate)
            {
                if (!permissionRequests.Remove(request))
                    return;
                if (allow)
                    foreach (var permission in request.Permissions)
                        grantedPermissions.Add(permission);
            }
            request.Dialog?.Dismiss();
            var results = request.Permissions.Select(permission => CheckPermission(permission)).ToArray();
            new Handler(Looper.MainLooper).Post(() => request.Activity.OnRequestPermissionsResult(request.RequestCode, request.Permissions, results));
        }

        internal static Permission CheckPermission(string permission)
        {
            lock (gate)
                return installPermissions.Contains(permission) || grantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
        }

        /// <summary>
        /// A system service by name. Services of other namespaces are made from their class (found by name in this
        /// assembly, created once through its non-public parameterless constructor).
        /// </summary>
        internal static Java.Lang.Object GetSystemService(Context context, string name)
        {
            lock (services)
            {
                if (services.TryGetValue(name, out var service))
                    return service;
                service = name switch
                {
                    Context.ClipboardService => new ClipboardManager(),
                    Context.InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
                    Context.KeyguardService => new KeyguardManager(),
                    Context.NotificationService => new NotificationManager(),
                    Context.VibratorService => new Vibrator(),
                    Context.WindowService => Android.Views.WindowManager.Instance,
                    Context.LayoutInflaterService => LayoutInflater.From(context),
                    Context.ConnectivityService => Create("Android.Net.ConnectivityManager"),
                    Context.LocationService => Create("Android.Locations.LocationManager"),
                    Context.FingerprintService => Create("Android.Hardware.Fingerprints.FingerprintManager"),
                    _ => null,
                };
                if (service != null)
                    services[name] = service;
                return service;
            }
        }

        static Java.Lang.Object Create(string typeName)
        {
            Type type = typeof(ActivityThread).Assembly.GetType(typeName);
            return type == null ? null : (Java.Lang.Object)Activator.CreateInstance(type, true);
        }

        #endregion
    }

    #endregion
}

// Stand-in for Android.Content (Mono.Android): contexts, intents, shared preferences and the clipboard.
// A context answers for this one device: resources, assets, package, system services and activity starts
// all go to Android.App.ActivityThread, which runs the app.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Util;

namespace Android.Content
{
    #region Context

    /// <summary>Access to the app's environment on this device.</summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string ClipboardService = "clipboard";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string KeyguardService = "keyguard";
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string VibratorService = "vibrator";
        public const string FingerprintService = "fingerprint";
        public const string WindowService = "window";
        public const string LayoutInflaterService = "layout_inflater";

        protected Context()
        {
        }

        protected Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public virtual Resources Resources => ActivityThread.Resources;

        public virtual Resources.Theme Theme => Resources.AppTheme;

        public virtual AssetManager Assets => ActivityThread.Assets;

        public virtual PackageManager PackageManager => ActivityThread.PackageManager;

        public virtual string PackageName => ActivityThread.PackageName;

        public virtual ContentResolver ContentResolver => ActivityThread.ContentResolver;

        public virtual Context ApplicationContext => ActivityThread.Application;

        public virtual Java.Lang.Object GetSystemService(string name) => ActivityThread.GetSystemService(this, name);

        /// <summary>
        /// The mode argument is ignored, and the named file lives only in memory for as long as the
        /// process runs; Android keeps shared preferences as files in the app's data directory, so
        /// they survive restarts.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);

        public void StartActivity(Intent intent) => StartActivity(intent, null);

        public virtual void StartActivity(Intent intent, Bundle options) => ActivityThread.StartActivity(this, intent, options);

        public virtual Permission CheckSelfPermission(string permission) => ActivityThread.CheckPermission(permission);

        public string GetString(int resId) => Resources.GetString(resId);

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => Theme.ObtainStyledAttributes(set, attrs, 0, 0);

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => Theme.ObtainStyledAttributes(set, attrs, defStyleAttr, defStyleRes);
    }

    /// <summary>A context that hands its calls to a base context.</summary>
    public class ContextWrapper : Context
    {
        public ContextWrapper(Context baseContext)
        {
            BaseContext = baseContext;
        }

        protected ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public Context BaseContext { get; private set; }

        /// <summary>
        /// Android's ContextWrapper throws IllegalStateException when a base context is already
        /// set; this stub replaces it silently.
        /// </summary>
        protected virtual void AttachBaseContext(Context baseContext) => BaseContext = baseContext;

        /// <summary>
        /// Only the theme is taken from the base context. Resources, assets, package data and
        /// system services still come from ActivityThread instead of being forwarded to
        /// BaseContext, as Android's ContextWrapper would do.
        /// </summary>
        public override Resources.Theme Theme => BaseContext?.Theme ?? base.Theme;
    }

    public class ActivityNotFoundException : Android.Util.AndroidRuntimeException
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public enum FileCreationMode
    {
        Private = 0,
        Append = 32768,
    }

    #endregion

    #region Intent

    [Flags]
    public enum ActivityFlags
    {
        ClearTask = 0x00008000,
        NoAnimation = 0x00010000,
        ReorderToFront = 0x00020000,
        ClearTop = 0x04000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
        NoHistory = 0x40000000,
    }

    /// <summary>Names an activity class of a package.</summary>
    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        public ComponentName(Context context, Type type) : this(context?.PackageName ?? ActivityThread.PackageName, type.FullName)
        {
            Type = type;
        }

        public string PackageName { get; }

        public string ClassName { get; }

        /// <summary>The .NET class of an activity of this app (null for other packages).</summary>
        public Type Type { get; }

        public override string ToString() => $"ComponentInfo{{{PackageName}/{ClassName}}}";
    }

    /// <summary>A description of an operation to perform (start an activity here or in another app).</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryHome = "android.intent.category.HOME";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraHtmlText = "android.intent.extra.HTML_TEXT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly List<string> categories = new List<string>();
        Bundle extras;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type == null ? null : new ComponentName(packageContext, type);
        }

        public Intent(Intent other)
        {
            Action = other.Action;
            Data = other.Data;
            Type = other.Type;
            Package = other.Package;
            Component = other.Component;
            Flags = other.Flags;
            categories.AddRange(other.categories);
            if (other.extras != null)
                extras = new Bundle(other.extras);
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; private set; }

        public string DataString => Data?.ToString();

        public string Type { get; private set; }

        public string Package { get; private set; }

        public ComponentName Component { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public ICollection<string> Categories => categories.Count == 0 ? null : categories.ToList();

        /// <summary>The extras (null when none were put).</summary>
        public Bundle Extras => extras;

        Bundle ExtrasToWrite => extras ??= new Bundle();

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        /// <summary>Sets the data and clears the type, as Android does.</summary>
        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            Type = null;
            return this;
        }

        /// <summary>Sets the MIME type and clears the data, as Android does.</summary>
        public Intent SetType(string type)
        {
            Type = type;
            Data = null;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetComponent(ComponentName component)
        {
            Component = component;
            return this;
        }

        public Intent SetClass(Context packageContext, Type type) => SetComponent(new ComponentName(packageContext, type));

        public Intent AddCategory(string category)
        {
            // Duplicates are kept here. Android keeps an intent's categories in a set, so adding
            // the same category twice stores it once, and Categories returns that set itself
            // rather than a copy.
            categories.Add(category);
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent PutExtra(string name, string value) { ExtrasToWrite.Put(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { ExtrasToWrite.Put(name, value); return this; }
        public Intent PutExtra(string name, bool value) { ExtrasToWrite.Put(name, value); return this; }
        public Intent PutExtra(string name, int value) { ExtrasToWrite.Put(name, value); return this; }
        public Intent PutExtra(string name, long value) { ExtrasToWrite.Put(name, value); return this; }
        public Intent PutExtra(string name, double value) { ExtrasToWrite.Put(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { ExtrasToWrite.Put(name, value); return this; }
        public Intent PutExtra(string name, Intent value) { ExtrasToWrite.Put(name, value); return this; }

        public Intent PutExtras(Bundle bundle)
        {
            ExtrasToWrite.PutAll(bundle);
            return this;
        }

        public bool HasExtra(string name) => extras?.ContainsKey(name) == true;
        public string GetStringExtra(string name) => extras?.GetString(name);
        public string[] GetStringArrayExtra(string name) => extras?.GetStringArray(name);
        public bool GetBooleanExtra(string name, bool defaultValue) => extras?.GetBoolean(name, defaultValue) ?? defaultValue;
        public int GetIntExtra(string name, int defaultValue) => extras?.GetInt(name, defaultValue) ?? defaultValue;
        public Bundle GetBundleExtra(string name) => extras?.GetBundle(name);

        /// <summary>Wraps the target in a chooser intent (the chooser picks the app that handles it).</summary>
        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            if (title != null)
                chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        /// <summary>The activity that would handle this intent on this device, or null.</summary>
        public ComponentName ResolveActivity(PackageManager packageManager) => packageManager.ResolveActivity(this);

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (categories.Count > 0) parts.Add("cat=[" + string.Join(",", categories) + "]");
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("typ=" + Type);
            if (Flags != 0) parts.Add("flg=0x" + ((int)Flags).ToString("x"));
            if (Package != null) parts.Add("pkg=" + Package);
            if (Component != null) parts.Add("cmp=" + Component.PackageName + "/" + Component.ClassName);
            // The whole extras bundle is printed. Android's Intent.toString prints only "(has
            // extras)" at this point.
            if (extras != null) parts.Add("extras=" + extras);
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    #endregion

    #region Dialog interface

    public interface IDialogInterface : Android.Runtime.IJavaObject
    {
        void Dismiss();
        void Cancel();
    }

    public interface IDialogInterfaceOnClickListener : Android.Runtime.IJavaObject
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    #endregion

    #region Shared preferences

    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        IDictionary<string, object> All { get; }
        bool Contains(string key);
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        float GetFloat(string key, float defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    /// <summary>A named preferences file of the app, kept in memory for as long as the device runs.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> files = new Dictionary<string, SharedPreferences>();
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static SharedPreferences Get(string name)
        {
            lock (files)
            {
                if (!files.TryGetValue(name ?? "null", out var file))
                    files[name ?? "null"] = file = new SharedPreferences();
                return file;
            }
        }

        /// <summary>Deletes every preferences file (the app's data is cleared).</summary>
        internal static void DeleteAll()
        {
            lock (files)
                files.Clear();
        }

        public IDictionary<string, object> All
        {
            get { lock (values) return new Dictionary<string, object>(values); }
        }

        public bool Contains(string key)
        {
            lock (values) return values.ContainsKey(key);
        }

        T Read<T>(string key, T defValue)
        {
            lock (values)
            {
                if (!values.TryGetValue(key, out var value))
                    return defValue;
                if (value is T typed)
                    return typed;
                throw new InvalidCastException($"{value.GetType().Name} cannot be cast to {typeof(T).Name}");
            }
        }

        public string GetString(string key, string defValue) => Read(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);
        public int GetInt(string key, int defValue) => Read(key, defValue);
        public long GetLong(string key, long defValue) => Read(key, defValue);
        public float GetFloat(string key, float defValue) => Read(key, defValue);

        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences file;
            readonly Dictionary<string, object> modified = new Dictionary<string, object>();
            bool clear;

            public Editor(SharedPreferences file)
            {
                this.file = file;
            }

            ISharedPreferencesEditor Put(string key, object value)
            {
                lock (modified) modified[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) => Put(key, this);

            public ISharedPreferencesEditor Clear()
            {
                lock (modified) clear = true;
                return this;
            }

            /// <summary>Applies the clear first, then the puts and removes, and empties the editor.</summary>
            public bool Commit()
            {
                lock (modified)
                lock (file.values)
                {
                    if (clear)
                        file.values.Clear();
                    foreach (var pair in modified)
                    {
                        if (pair.Value == this || pair.Value == null)
                            file.values.Remove(pair.Key);
                        else
                            file.values[pair.Key] = pair.Value;
                    }
                    modified.Clear();
                    clear = false;
                }
                // Always true, because nothing is written to storage. Android's commit returns
                // false when the write to disk fails.
                return true;
            }

            public void Apply() => Commit();
        }
    }

    #endregion

    #region Clipboard and content

    /// <summary>The device clipboard.</summary>
    public class ClipboardManager : Java.Lang.Object
    {
        internal ClipboardManager()
        {
        }

        public ClipData PrimaryClip { get; set; }

        public bool HasPrimaryClip => PrimaryClip != null;
    }

    public class ClipData : Java.Lang.Object
    {
        readonly List<Item> items = new List<Item>();

        ClipData(string label, Item item)
        {
            Label = label;
            items.Add(item);
        }

        public string Label { get; }

        public int ItemCount => items.Count;

        public Item GetItemAt(int index) => items[index];

        public static ClipData NewPlainText(string label, string text) => new ClipData(label, new Item(text));

        /// <summary>
        /// Gives only the item texts joined by newlines. Android's ClipData.toString describes the
        /// clip rather than returning its text.
        /// </summary>
        public override string ToString() => string.Join("\n", items.Select(item => item.Text));

        public class Item : Java.Lang.Object
        {
            public Item(string text)
            {
                Text = text;
            }

            public string Text { get; }
        }
    }

    /// <summary>Access to content providers (the device's settings provider answers through it).</summary>
    public class ContentResolver : Java.Lang.Object
    {
        internal ContentResolver()
        {
        }
    }

    #endregion
}

// Stand-in for the phone's screen and the user's finger: the C# side of the device host. It starts the wallet app
// on the Android stand-in (ActivityThread), finds views of the top window by their Resource.Id name or by their
// text, taps, types, presses back, touches the fingerprint sensor, gets pushes and taps them in the notification tray,
// and writes the top window and the tray out as text. Tests and the console host (Program.cs) drive the app through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Hardware;
using Android.Locations;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace DeviceHost
{
    /// <summary>
    /// The phone the wallet app runs on. Each action waits until the app has settled (the main thread idle and
    /// the screen unchanged for a moment, as a user would wait before the next touch).
    /// </summary>
    public static class Device
    {
        #region Constants

        private const string APP_ASSEMBLY_NAME = "OBRIVIK.MOB.APP.WALLET.DROID";

        /// <summary>How long the screen has to stay the same before the app counts as settled (a user's pause).</summary>
        private const int QUIET_MILLISECONDS = 600;

        private static readonly TimeSpan SettleTimeout = TimeSpan.FromSeconds(10);

        #endregion

        #region Fields

        private static Assembly app;
        private static Dictionary<string, int> idsByName;
        private static Dictionary<int, string> namesById;

        #endregion

        #region Properties

        private static Assembly App => app ??= Assembly.Load(APP_ASSEMBLY_NAME);

        /// <summary>The app's activity on top, or null when the app is closed.</summary>
        public static Activity CurrentActivity => ActivityThread.Activities.Count == 0 ? null : ActivityThread.CurrentActivity;

        /// <summary>The dialog on top of the screen, or null.</summary>
        public static Dialog CurrentDialog => ActivityThread.TopWindow?.Owner as Dialog;

        public static bool IsAppOpen => ActivityThread.Activities.Count > 0;

        #endregion

        #region Methods

        /// <summary>
        /// The store the device reports as the app's installer (e.g. "com.android.vending"); null, the default, is an
        /// unknown store.
        /// </summary>
        public static void SetInstallingStore(string packageName) => PackageManager.InstallerPackageName = packageName;

        /// <summary>Clears the app's storage as the phone's settings do, so the next launch starts it afresh.</summary>
        public static void ClearAppData() => ActivityThread.ClearAppData();

        /// <summary>Taps the app's icon (or a notification, when extras are given) and waits until the app has settled.</summary>
        public static Activity Launch(Bundle extras = null)
        {
            ActivityThread.Launch(App, extras);
            Settle();
            return CurrentActivity;
        }

        /// <summary>The shown view of the top window with this Resource.Id name or, failing that, this text; or null.</summary>
        public static View Find(string idOrText) => Looper.MainLooper.Invoke(() =>
        {
            var root = ActivityThread.TopWindow?.DecorView;
            if (root == null)
            {
                return null;
            }

            var shown = Shown(root).ToList();
            return IdsByName.TryGetValue(idOrText, out int id) && shown.FirstOrDefault(view => view.Id == id) is View byId
                ? byId
                : shown.FirstOrDefault(view => string.Equals(TextOf(view), idOrText, StringComparison.OrdinalIgnoreCase));
        });

        public static void Tap(string idOrText)
        {
            ActivityThread.Tap(Require(idOrText));
            Settle();
        }

        /// <summary>Taps the field and types the text at its end, one key at a time.</summary>
        public static void Type(string id, string text)
        {
            ActivityThread.TypeText(Require(id), text);
            Settle();
        }

        /// <summary>Presses the keyboard's action key (Done) in the focused text field.</summary>
        public static void PressKeyboardAction()
        {
            ActivityThread.PressKeyboardAction();
            Settle();
        }

        public static void Back()
        {
            ActivityThread.PressBack();
            Settle();
        }

        /// <summary>Touches the fingerprint sensor with an enrolled finger.</summary>
        public static void Touch()
        {
            FingerprintSensor.Touch();
            Settle();
        }

        /// <summary>A push notification arrives from the wallet's push server (title, body and, when given, a link).</summary>
        public static void Push(string title, string body, string url = null)
        {
            var data = new Dictionary<string, string> { ["title"] = title, ["body"] = body };
            if (url != null)
            {
                data["url"] = url;
            }

            Firebase.Messaging.CloudMessaging.Send(title, body, data);
            Settle();
        }

        /// <summary>Taps the newest notification with this title in the notification tray.</summary>
        public static void TapNotification(string title)
        {
            NotificationManager.Tap(NotificationManager.Tray.FirstOrDefault(notification => notification.Title == title)
                ?? throw new InvalidOperationException($"No notification \"{title}\" in the tray"));
            Settle();
        }

        /// <summary>Presses the home key: the home screen comes in front and the app goes to the background.</summary>
        public static void Home()
        {
            ActivityThread.PressHome();
            Settle();
        }

        /// <summary>The device gets a location (a GPS fix) here.</summary>
        public static void SetLocation(double latitude, double longitude)
        {
            LocationManager.SetLocation(latitude, longitude);
            Settle();
        }

        /// <summary>Taps the shown map's marker with this number (from 1, as the screen lists them).</summary>
        public static void TapMarker(int number)
        {
            var map = RequireShown<MapView>().Map;
            map.TapMarker(map.Markers.ElementAtOrDefault(number - 1) ?? throw new ArgumentException($"The map has no marker {number}"));
            Settle();
        }

        /// <summary>Drags the shown map until this point is at its centre.</summary>
        public static void DragMap(double latitude, double longitude)
        {
            RequireShown<MapView>().Map.Drag(latitude, longitude);
            Settle();
        }

        /// <summary>The shown browser's page sends it to this address (a link or a redirect), through the app's checks.</summary>
        public static void FollowLink(string url)
        {
            RequireShown<WebView>().FollowLink(url);
            Settle();
        }

        private static T RequireShown<T>() where T : View => Looper.MainLooper.Invoke(() =>
            ActivityThread.TopWindow == null ? null : Shown(ActivityThread.TopWindow.DecorView).OfType<T>().FirstOrDefault())
            ?? throw new InvalidOperationException($"No {typeof(T).Name} shown");

        /// <summary>What a browser or a map shows: the browser's address; the map's centre and zoom, then its markers, numbered.</summary>
        private static string Shows(View view, int depth) => view switch
        {
            WebView browser => $" at {browser.Url}",
            MapView { Map: GoogleMap map } => $" centred on {Point(map.CameraPosition.Target)} zoom {map.CameraPosition.Zoom:0.#}"
                + string.Concat(map.Markers.Select((marker, index) => $"\n{new string(' ', depth * 2 + 2)}marker {index + 1} at {Point(marker.Position)} tag {marker.Tag}")),
            _ => string.Empty,
        };

        private static string Point(LatLng point) => FormattableString.Invariant($"{point.Latitude:0.####},{point.Longitude:0.####}");

        /// <summary>Waits until a view with this id name or text is shown; false when the time is up first.</summary>
        public static bool Wait(string idOrText, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (Find(idOrText) == null)
            {
                if (DateTime.UtcNow >= deadline)
                {
                    return false;
                }

                Thread.Sleep(50);
            }

            Settle();
            return true;
        }

        /// <summary>
        /// The top window as text: the activity (and the dialog over it), then each shown view with its id name,
        /// type, text and checked state, indented under its parent; list items are numbered in order.
        /// </summary>
        public static string Screen() => Looper.MainLooper.Invoke(() =>
        {
            var screen = new StringBuilder();
            var activity = CurrentActivity;
            var window = ActivityThread.TopWindow;
            screen.AppendLine(activity == null ? "(app closed)" : $"[{activity.GetType().Name}]");
            if (ActivityThread.OutsideAppInFront?.Intent.Categories?.Contains(Intent.CategoryHome) == true)
            {
                screen.AppendLine("home screen (the app in the background)");
            }
            else if (ActivityThread.OutsideAppInFront is OpenedIntent outside)
            {
                screen.AppendLine($"opened outside the app: {outside}");
            }
            else if (activity != null && window != null)
            {
                if (window.Owner != activity)
                {
                    screen.AppendLine($"[{window.Owner.GetType().Name} over the activity]");
                }

                Describe(window.DecorView, 1, null, screen);
            }

            foreach (var notification in NotificationManager.Tray)
            {
                screen.AppendLine($"tray: {notification}");
            }

            return screen.ToString();
        });

        /// <summary>Waits until the main thread is idle and the screen has not changed for a moment.</summary>
        private static void Settle()
        {
            var deadline = DateTime.UtcNow + SettleTimeout;
            string last = null;
            while (DateTime.UtcNow < deadline)
            {
                Looper.MainLooper.WaitForIdle(deadline - DateTime.UtcNow);
                string current = Screen();
                if (current == last)
                {
                    return;
                }

                last = current;
                Thread.Sleep(QUIET_MILLISECONDS);
            }
        }

        private static View Require(string idOrText) => Find(idOrText) ?? throw new InvalidOperationException($"Nothing shown as \"{idOrText}\"");

        private static Dictionary<string, int> IdsByName
        {
            get
            {
                if (idsByName == null)
                {
                    var fields = App.GetType(APP_ASSEMBLY_NAME + ".Resource+Id")?.GetFields(BindingFlags.Public | BindingFlags.Static) ?? new FieldInfo[0];
                    namesById = fields.ToDictionary(idField => (int)idField.GetValue(null), idField => idField.Name);
                    idsByName = fields.ToDictionary(idField => idField.Name, idField => (int)idField.GetValue(null));
                }

                return idsByName;
            }
        }

        private static string IdName(int id) => IdsByName != null && namesById.TryGetValue(id, out string name) ? name : null;

        private static bool IsShown(View view) => view.Visibility == ViewStates.Visible && view.Alpha > 0;

        private static IEnumerable<View> Shown(View view)
        {
            if (!IsShown(view))
            {
                yield break;
            }

            yield return view;
            foreach (var child in (view as ViewGroup)?.Children ?? new View[0])
            {
                foreach (var descendant in Shown(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>A text view's text, or the Text of a control that shows one (a button, an entry); a password as dots.</summary>
        private static string TextOf(View view)
        {
            string text = view is TextView textView ? textView.Text : view.GetType().GetProperty("Text", typeof(string))?.GetValue(view) as string;
            bool isHidden = !string.IsNullOrEmpty(text) && Shown(view).OfType<TextView>().Any(field => field.TransformationMethod is PasswordTransformationMethod);
            return isHidden ? new string('•', text.Length) : text;
        }

        private static bool? CheckedOf(View view) => view.GetType().GetProperty("Checked", typeof(bool))?.GetValue(view) as bool?;

        private static bool IsList(View view) => view is AdapterView || view is AndroidX.RecyclerView.Widget.RecyclerView || view is AndroidX.ViewPager.Widget.ViewPager;

        /// <summary>One line for each shown view that has an id name, a text (not repeating its parent's) or a checked state.</summary>
        private static void Describe(View view, int depth, string parentText, StringBuilder screen)
        {
            if (!IsShown(view))
            {
                return;
            }

            string name = IdName(view.Id);
            string text = TextOf(view);
            bool? isChecked = CheckedOf(view);
            bool hasText = !string.IsNullOrEmpty(text) && text != parentText;
            string shows = Shows(view, depth);
            if (name != null || hasText || isChecked != null || shows.Length > 0)
            {
                string hint = view is EditText field && string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(field.Hint) ? $" hint \"{field.Hint}\"" : string.Empty;
                string state = isChecked == null ? string.Empty : isChecked.Value ? " [checked]" : " [unchecked]";
                string disabled = view.Enabled ? string.Empty : " (disabled)";
                screen.AppendLine($"{new string(' ', depth * 2)}{(name == null ? string.Empty : name + " ")}{view.GetType().Name}{(hasText ? $" \"{text}\"" : string.Empty)}{hint}{state}{disabled}{shows}");
                depth++;
                parentText = string.IsNullOrEmpty(text) ? parentText : text;
            }

            var children = (view as ViewGroup)?.Children ?? new View[0];
            for (int index = 0; index < children.Count; index++)
            {
                if (IsList(view))
                {
                    screen.AppendLine($"{new string(' ', depth * 2)}item {index + 1}");
                }

                Describe(children[index], IsList(view) ? depth + 1 : depth, parentText, screen);
            }
        }

        #endregion
    }
}

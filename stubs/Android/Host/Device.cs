// Stand-in for the phone's screen and the user's finger: the C# side of the device host. It starts the wallet app
// on the Android stand-in (ActivityThread), finds views of the top window by their Resource.Id name or by their
// text, taps, types, erases, long-presses, drags list items, pulls lists to refresh, moves sliders, presses back,
// touches the fingerprint sensor, gets pushes and taps them in the notification tray, and writes the top window and
// the tray out as text. Tests and the console host (Program.cs) drive the app through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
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

        /// <summary>
        /// The shown view of the top window with this Resource.Id name or, failing that, this text (or, for a view with
        /// neither, its hint, its drawable's name or its type's name); a "#N" at the end takes the N-th such view.
        /// Null when there is none.
        /// </summary>
        public static View Find(string idOrText) => Looper.MainLooper.Invoke(() =>
        {
            var root = ActivityThread.TopWindow?.DecorView;
            if (root == null)
            {
                return null;
            }

            var numbered = Regex.Match(idOrText, @"^(.+)#(\d+)$");
            var matches = Matches(Labeled(root, null).ToList(), numbered.Success ? numbered.Groups[1].Value : idOrText);
            return matches.ElementAtOrDefault(numbered.Success ? int.Parse(numbered.Groups[2].Value) - 1 : 0);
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

        /// <summary>Taps the field and erases its text, one key at a time.</summary>
        public static void Erase(string idOrText)
        {
            ActivityThread.EraseText(Require(idOrText));
            Settle();
        }

        /// <summary>Presses the view and holds the finger until its long click.</summary>
        public static void LongPress(string idOrText)
        {
            ActivityThread.LongPress(Require(idOrText));
            Settle();
        }

        /// <summary>Drags the list item that holds the view to the place of item N (1 is the top).</summary>
        public static void Drag(string idOrText, int item)
        {
            var view = Require(idOrText);
            Looper.MainLooper.Invoke(() =>
            {
                var row = new[] { view }.Concat(Ancestors(view)).FirstOrDefault(item => item.Parent is AndroidX.RecyclerView.Widget.RecyclerView);
                var list = row?.Parent as AndroidX.RecyclerView.Widget.RecyclerView ?? throw new InvalidOperationException($"\"{idOrText}\" is in no list whose items move");
                list.Drag(list.IndexOfChild(row), item - 1);
            });
            Settle();
        }

        /// <summary>Pulls the list that holds the view down, to refresh it.</summary>
        public static void Pull(string idOrText)
        {
            var view = Require(idOrText);
            Looper.MainLooper.Invoke(() =>
            {
                (new[] { view }.Concat(Ancestors(view)).OfType<AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout>().FirstOrDefault() ?? throw new InvalidOperationException($"\"{idOrText}\" cannot be pulled")).Pull();
            });
            Settle();
        }

        /// <summary>Moves the slider's thumb to a value.</summary>
        public static void Slide(string idOrText, int value)
        {
            var slider = Require(idOrText) as SeekBar ?? throw new ArgumentException($"\"{idOrText}\" is not a slider");
            Looper.MainLooper.Invoke(() => slider.Slide(value));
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

        /// <summary>The drawable name of the image's picture, else of its background: what it shows.</summary>
        private static string DrawableName(ImageView image) => (image.Drawable ?? image.Background)?.ResourceName;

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
            if (ActivityThread.HomeScreenInFront)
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

                Describe(window.DecorView, 1, null, Labeled(window.DecorView, null).ToList(), screen);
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

        /// <summary>
        /// Each shown view with its label: its text when it does not repeat its parent's, else, for a view with no id
        /// name that a user types in or taps, a field's hint (or its type's name when nothing above it has an id
        /// name), a tappable image's drawable name.
        /// </summary>
        private static IEnumerable<(View View, string Label)> Labeled(View view, string parentText)
        {
            if (!IsShown(view))
            {
                yield break;
            }

            string text = TextOf(view);
            bool hasText = !string.IsNullOrEmpty(text) && text != parentText;
            yield return (view, hasText ? text : IdName(view.Id) != null ? null : view switch
            {
                TextView field when string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(field.Hint) => field.Hint,
                EditText field when !Ancestors(field).Any(parent => IdName(parent.Id) != null) => field.GetType().Name,
                ImageView image when image.Clickable || image.HasOnClickListeners => DrawableName(image),
                _ => null,
            });
            foreach (var child in (view as ViewGroup)?.Children ?? new View[0])
            {
                foreach (var descendant in Labeled(child, hasText ? text : parentText))
                {
                    yield return descendant;
                }
            }
        }

        private static IEnumerable<View> Ancestors(View view)
        {
            for (var parent = view.Parent as View; parent != null; parent = parent.Parent as View)
            {
                yield return parent;
            }
        }

        /// <summary>The labeled views a command takes by this name, in order: those with this id name or, failing that, this label.</summary>
        private static List<View> Matches(List<(View View, string Label)> labeled, string name) =>
            IdsByName.TryGetValue(name, out int id) && labeled.Where(shown => shown.View.Id == id).Select(shown => shown.View).ToList() is var byId && byId.Count > 0
                ? byId
                : labeled.Where(shown => string.Equals(shown.Label, name, StringComparison.OrdinalIgnoreCase)).Select(shown => shown.View).ToList();

        /// <summary>" #N" when other shown views take the same name as this one (its id name, else its label).</summary>
        private static string Number(List<(View View, string Label)> labeled, View view, string label)
        {
            string name = IdName(view.Id) ?? label;
            var matches = name == null ? null : Matches(labeled, name);
            return matches?.Count > 1 ? $" #{matches.IndexOf(view) + 1}" : string.Empty;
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

        /// <summary>
        /// One line for each shown view that has an id name, a text (not repeating its parent's), a label or a checked
        /// state, an image with an id name with its drawable's name; " #N" at the end when other shown views take the same name.
        /// </summary>
        private static void Describe(View view, int depth, string parentText, List<(View View, string Label)> labeled, StringBuilder screen)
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
            string label = labeled.FirstOrDefault(shown => shown.View == view).Label;
            if (name != null || hasText || isChecked != null || label != null || shows.Length > 0)
            {
                string hint = view is TextView field && (view is EditText || name == null) && string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(field.Hint) ? $" hint \"{field.Hint}\"" : string.Empty;
                string picture = name != null && view is ImageView image && DrawableName(image) is string drawable ? " " + drawable : string.Empty;
                name ??= hasText || !(view is ImageView) ? null : label;
                string state = isChecked == null ? string.Empty : isChecked.Value ? " [checked]" : " [unchecked]";
                string disabled = view.Enabled ? string.Empty : " (disabled)";
                screen.AppendLine($"{new string(' ', depth * 2)}{(name == null ? string.Empty : name + " ")}{view.GetType().Name}{picture}{(hasText ? $" \"{text}\"" : string.Empty)}{hint}{state}{disabled}{Number(labeled, view, label)}{shows}");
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

                Describe(children[index], IsList(view) ? depth + 1 : depth, parentText, labeled, screen);
            }
        }

        #endregion
    }
}

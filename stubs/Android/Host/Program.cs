// Stand-in for the phone the wallet app runs on (its screen and touch): a console program that launches the app on
// the Android stand-in and reads one command per line from standard input, printing the top window after each:
//   screen | tap <id or text> | type <id> <text> | back | touch (fingerprint) | wait <id or text> [seconds] | quit
//   push <title>; <body>[; <url>] (a push notification arrives) | notification <title> (taps it in the tray)
//   open (the app's icon) | home | location <lat> <lng> | marker <n> | map <lat> <lng> (drag) | link <address>
//   erase <id or text> | done (keyboard action key) | longpress <id or text> | drag <id or text> <item>
//   | pull <id or text> (to refresh) | slide <id or text> <value>
// A view is named by its id name, else its text (else a field's hint or type, an icon's drawable name), as printed;
// "#N" after the name takes the N-th shown view of that name (printed " #N" at the end of its line).
// The installing store is left unknown, as for a side-loaded install, so a plain start stops at the bad-installation
// alert.
using System;
using System.Globalization;
using System.Linq;
using Android.App;

namespace DeviceHost
{
    public static class Program
    {
        private const int DEFAULT_WAIT_SECONDS = 10;

        private const string USAGE = "commands: screen | tap <id or text> | type <id> <text> | back | touch | wait <id or text> [seconds]"
            + " | erase <id or text> | done | longpress <id or text> | drag <id or text> <item> | pull <id or text> | slide <id or text> <value>"
            + " | push <title>; <body>[; <url>] | notification <title> | open | home | location <lat> <lng> | marker <n> | map <lat> <lng> | link <address> | quit";

        public static int Main()
        {
            Device.Launch();
            int toastsShown = PrintScreen(0);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }

                Console.WriteLine($"> {line}");
                string[] parts = line.Split(' ', 2);
                string argument = parts.Length > 1 ? parts[1].Trim() : string.Empty;
                try
                {
                    switch (parts[0])
                    {
                        case "screen":
                            break;
                        case "tap":
                            Device.Tap(argument);
                            break;
                        case "type":
                            string[] field = argument.Split(' ', 2);
                            Device.Type(field[0], field.Length > 1 ? field[1] : string.Empty);
                            break;
                        case "back":
                            Device.Back();
                            break;
                        case "touch":
                            Device.Touch();
                            break;
                        case "wait":
                            Wait(argument);
                            break;
                        case "push":
                            string[] push = argument.Split(';', StringSplitOptions.TrimEntries);
                            Device.Push(push[0], push.Length > 1 ? push[1] : string.Empty, push.Length > 2 ? push[2] : null);
                            break;
                        case "notification":
                            Device.TapNotification(argument);
                            break;
                        case "erase":
                            Device.Erase(argument);
                            break;
                        case "done":
                            Device.PressKeyboardAction();
                            break;
                        case "longpress":
                            Device.LongPress(argument);
                            break;
                        case "drag":
                            Device.Drag(TargetOf(argument), NumberOf(argument));
                            break;
                        case "pull":
                            Device.Pull(argument);
                            break;
                        case "slide":
                            Device.Slide(TargetOf(argument), NumberOf(argument));
                            break;
                        case "quit":
                            return 0;
                        case "open":
                            Device.Launch();
                            break;
                        case "home":
                            Device.Home();
                            break;
                        case "location":
                            Device.SetLocation(Number(argument, 0), Number(argument, 1));
                            break;
                        case "marker":
                            Device.TapMarker((int)Number(argument, 0));
                            break;
                        case "map":
                            Device.DragMap(Number(argument, 0), Number(argument, 1));
                            break;
                        case "link":
                            Device.FollowLink(argument);
                            break;
                        default:
                            Console.WriteLine(USAGE);
                            break;
                    }
                }
                catch (Exception exception) when (exception is InvalidOperationException || exception is ArgumentException || exception is FormatException)
                {
                    // Nothing shown by that name, or not a text field.
                    Console.WriteLine(exception.Message);
                }

                toastsShown = PrintScreen(toastsShown);
            }

            return 0;
        }

        /// <summary>The argument's word at this index as a number (invariant culture).</summary>
        private static double Number(string argument, int index) =>
            double.TryParse(argument.Split(' ', StringSplitOptions.RemoveEmptyEntries).ElementAtOrDefault(index), NumberStyles.Float, CultureInfo.InvariantCulture, out double number)
                ? number : throw new ArgumentException($"\"{argument}\" is not the numbers the command needs");

        /// <summary>"wait &lt;id or text&gt; [seconds]": the last word is the time when it is a number.</summary>
        private static void Wait(string argument)
        {
            int seconds = DEFAULT_WAIT_SECONDS;
            string target = argument;
            int space = argument.LastIndexOf(' ');
            if (space > 0 && int.TryParse(argument.Substring(space + 1), NumberStyles.None, CultureInfo.InvariantCulture, out int given))
            {
                seconds = given;
                target = argument.Substring(0, space);
            }

            if (!Device.Wait(target, TimeSpan.FromSeconds(seconds)))
            {
                Console.WriteLine($"\"{target}\" not shown after {seconds} s");
            }
        }

        /// <summary>"&lt;id or text&gt; &lt;number&gt;": the words before the last one.</summary>
        private static string TargetOf(string argument) => argument.Substring(0, Math.Max(0, argument.LastIndexOf(' ')));

        /// <summary>"&lt;id or text&gt; &lt;number&gt;": the last word, a number.</summary>
        private static int NumberOf(string argument) => int.Parse(argument.Substring(argument.LastIndexOf(' ') + 1), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);

        /// <summary>Prints the top window and the toasts shown since the last print; returns how many toasts there are.</summary>
        private static int PrintScreen(int toastsShown)
        {
            var toasts = ActivityThread.Toasts;
            foreach (var toast in toasts.Skip(toastsShown))
            {
                Console.WriteLine($"toast: {toast.Text}");
            }

            Console.Write(Device.Screen());
            return toasts.Count;
        }
    }
}
